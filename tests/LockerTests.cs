/*
 * Drives the locker through the test host and checks what it shows, buys, equips and saves:
 * characters, outfits, skateboards and camera filters. Start loads the main menu on a data folder,
 * optionally forcing a device performance level, and returns the folder so a test can restart on
 * it. Tap, Drag and Escape send input and then run a few frames, so the screen has settled before
 * Shown, Text, Setting and Coins read it. Id looks items up in the store by front and name, so
 * tests name items instead of using raw ids.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class LockerTests
{
	/// <summary>The game started on this data (a new folder for null) up to the main menu.</summary>
	static string Start(string pData = null, string pLevel = null)
	{
		string lData = TestHost.Start(pData);
		EngineHost.LoadView("Main");
		if (pLevel != null)
		{
			// The level is set before the start-up frames run, so the filters chosen at start
			// follow it. It is given as a JSON string, such as "\"LOW\"".
			EngineHost.SetField("PerformanceDetector", "PerformanceDetector", "performanceLevel", "\"" + pLevel + "\"");
		}
		EngineHost.RunFrames(180);
		return lData;
	}

	static void Tap(string pName)
	{
		// The button name doubles as the assertion's failure message.
		Assert.True(EngineHost.Click(pName), pName);
		// Three frames let the tap's effects show before the next check; Drag does the same.
		EngineHost.RunFrames(3);
	}

	static void Drag(float pX)
	{
		Assert.True(EngineHost.Drag("ScrollView", new Vector2(pX, 0f)));
		EngineHost.RunFrames(3);
	}

	static void Escape()
	{
		// The key is held for one frame and then released, as a real press would be, followed by
		// two frames.
		EngineHost.PressKey(KeyCode.Escape);
		EngineHost.RunFrames(1);
		EngineHost.ReleaseKey(KeyCode.Escape);
		EngineHost.RunFrames(2);
	}

	static bool Shown(string pButton) { return UI.Instance.GetButton(pButton).gameObject.activeInHierarchy; }

	static string Text(string pLabel) { return UI.Instance.GetLabel(pLabel).text; }

	static bool Playing(string pClip) { return HugoController.Instance.m_HugoAnimationManager.IsPlaying(pClip); }

	static string Setting(string pKey)
	{
		string lValue;
		User.Instance.GetSetting(pKey, out lValue);
		return lValue;
	}

	static int Coins()
	{
		int lCoins;
		User.Instance.GetSetting("Currency_Coins", out lCoins);
		return lCoins;
	}

	/// <summary>
	/// The id feeds purchase checks and grid tile names, such as "Character_" followed by the id.
	/// </summary>
	static int Id(string pFront, string pName) { return StoreManager.Instance.FindItemName(pFront, pName).ItemId; }

	/// <summary>
	/// This is null when the main camera has no filter component, which is how tests see that a
	/// filter was removed.
	/// </summary>
	static Component Filter() { return CameraController.Instance.mainCamera.GetComponent<CameraFilterPackBase>(); }

	[Fact]
	public void TheMainMenuButtonOpensTheSelectedCharacterAndEscapeGoesBack()
	{
		Start();
		Tap("ManagedButton Characters");
		Assert.False(UI.Instance.GetPanel("MainMenu").gameObject.activeSelf);
		Assert.True(UI.Instance.GetPanel("CharacterSelect").gameObject.activeInHierarchy);
		// A new save opens the locker on Ronaldo, who is selected and playing the Outfits_Idle
		// clip.
		Assert.Equal("Ronaldo", Text("ManagedLabel CharacterTitle2"));
		Assert.True(Shown("ManagedButton Character Selected"));
		Assert.True(Playing("Outfits_Idle"));

		Escape();
		Assert.False(UI.Instance.GetPanel("CharacterRoot").gameObject.activeSelf);
		Assert.True(UI.Instance.GetPanel("MainMenu").gameObject.activeSelf);
		// After leaving, the back button's action must be the main menu's exit callback again.
		Assert.Equal(UI.Instance.ExitApplicationCallback, GameController.Instance.BackButtonFN);
	}

	[Fact]
	public void ADragDisplaysTheTileItCentresWhichIsDrawnLargest()
	{
		Start();
		Tap("ManagedButton Characters");
		Drag(200f);
		Transform lGrid = UI.Instance.GetPanel("ScrollView").transform.Find("ItemGrid");
		// The largest tile is found by its local x scale, and it must also be the tile the grid
		// centres.
		Transform lLargest = lGrid.Cast<Transform>().OrderByDescending(t => t.localScale.x).First();
		Assert.Equal("Character_" + Id("Character", "Character00"), lLargest.name);
		Assert.Equal(lLargest.gameObject, lGrid.GetComponent<UICenterOnChild>().centeredObject);
		// A 200 drag to the right centres Character00, which is Hugo and is locked, so tapping him
		// shows the locked message.
		Assert.Equal("Hugo", Text("ManagedLabel CharacterTitle2"));
		Assert.True(Shown("ManagedButton CharacterLocked"));

		Tap("ManagedButton CharacterLocked");
		Assert.Equal(LocalisationManager.Instance.GetLocalisation("Message_HugoLocked"), Text("ManagedLabel MessageText"));
	}

	[Fact]
	public void TheBonusCharacterOnceUnlockedCanBeSelectedAndStaysSelected()
	{
		string lData = Start();
		// The bonus character is unlocked in code. After a restart on the same folder it stays
		// selected as index 0, Hugo.
		CharacterManager.Instance.SetBonusCharacterUnlocked();
		Tap("ManagedButton Characters");
		Drag(200f);
		Assert.False(Shown("ManagedButton CharacterLocked"));
		Tap("ManagedButton CharacterSelect");
		Assert.True(Shown("ManagedButton Character Selected"));

		Start(lData);
		Assert.Equal(0, CharacterManager.Instance.CharacterIndex);
		Assert.Equal("Hugo", CharacterManager.Instance.CharacterName);
	}

	[Fact]
	public void ACoinBoardIsBoughtWithItsCoinsAndWorn()
	{
		Start();
		// 600 coins minus the 500 board leaves 100.
		User.Instance.SetSetting("Currency_Coins", 600);
		Tap("ManagedButton Characters");
		Tap("ManagedButton Character_Skateboards");
		// A 400 drag to the left centres Skateboard02. Buying it also equips it on Ronaldo and
		// logs a StorePurchase event.
		Drag(-400f);
		Assert.Equal("500", Text("ManagedLabel OutfitCost"));
		Tap("ManagedButton CharacterBuy");
		Assert.Equal(100, Coins());
		Assert.True(User.Instance.CheckPurchase(Id("Skateboard", "Skateboard02")));
		Assert.Equal("Skateboard02", Setting("Outfit_Ronaldo_Skateboard"));
		Assert.True(Shown("ManagedButton Character Selected"));
		Assert.Contains("Log: [Flurry] event StorePurchase {Product=Skateboard02, Currency=Coins, Value=500}", EngineHost.Log);
	}

	[Fact]
	public void AnOwnedHatShowsItsPowerAndIsWornWhenSelected()
	{
		Start();
		// Owning the hat is enough to show its power text; selecting it then saves it and logs an
		// equip event with its id.
		User.Instance.Purchase(Id("Hat", "Cowboy_Hat"));
		Tap("ManagedButton Characters");
		Tap("ManagedButton Character_Outfits");
		Tap("ManagedButton Hat");
		Drag(-200f);
		Assert.Equal("Magnets last 10% longer", Text("ManagedLabel CharacterPower"));
		Assert.True(UI.Instance.GetLabel("ManagedLabel CharacterPower").enabled);
		Tap("ManagedButton CharacterSelect");
		Assert.Equal("Cowboy_Hat", Setting("Outfit_Ronaldo_Hat"));
		Assert.Contains("Log: [Flurry] event Cosmetic_Equip {Hat=" + Id("Hat", "Cowboy_Hat") + "}", EngineHost.Log);
		Assert.True(Shown("ManagedButton Character Selected"));
	}

	[Fact]
	public void ABoughtUpgradeTurnsOnAndOffThroughItsBitAndNeedsTheBoard()
	{
		Start();
		// The first upgrade of the default board costs 250 of these 300 coins, as 50 remain once
		// the second buy is refused.
		User.Instance.SetSetting("Currency_Coins", 300);
		Tap("ManagedButton Characters");
		Tap("ManagedButton Character_Skateboards");
		Tap("ManagedButton Upgrade0 Buy");
		Assert.True(Shown("ManagedButton Upgrade0 Off"));
		Assert.Equal("Pulls in the coins around the board", Text("ManagedLabel CharacterPower"));
		// The upgrade's on/off state is stored as "1" or "0" under Skateboard_Setting_ followed by
		// the board name.
		Assert.Equal("1", Setting("Skateboard_Setting_Skateboard00"));
		Tap("ManagedButton Upgrade0 Off");
		Assert.True(Shown("ManagedButton Upgrade0 On"));
		Assert.Equal("0", Setting("Skateboard_Setting_Skateboard00"));

		// A 600 drag centres the Golden Board, which is not owned, so its upgrade is refused and
		// no coins are spent.
		Drag(-600f);
		Tap("ManagedButton Upgrade0 Buy");
		Assert.Equal("Buy the Golden Board to upgrade it.", Text("ManagedLabel MessageText"));
		Assert.Equal(50, Coins());
	}

	[Fact]
	public void ARunStartsWithThePowersOfTheWornOutfitAndBoardThatAreBought()
	{
		Start();
		User.Instance.Purchase(Id("Hat", "Cowboy_Hat"));
		// The hat is both bought and worn, but the torso is only worn. The run's powers must come
		// from bought items alone.
		User.Instance.SetSetting("Outfit_Ronaldo_Hat", "Cowboy_Hat");
		User.Instance.SetSetting("Outfit_Ronaldo_Torso", "Cowboy_Torso");
		User.Instance.Purchase(Id("Skateboard", "Skateboard00_Upgrade0"));
		User.Instance.Purchase(Id("Skateboard", "Skateboard00_Upgrade2"));
		GameController.Instance.tutorialComplete = true;
		Tap("ManagedButton Play");
		Assert.Contains("Log: [PickupManager] Magnet for 22.0s", EngineHost.Log);
		// The third argument compares to 3 decimal places. The log line and this value are checked
		// separately.
		Assert.Equal(11f, PickupManager.Instance.GetUpgradedDuration(PickupManager.Instance.FindPickupFromTag("Pickup_Magnet")), 3);
		Assert.Equal(1f, OutfitPowerManager.Instance.PickupPower(ePickups.ScoreMultiplier));
		Assert.False(OutfitPowerManager.Instance.SkateboardPowerActive(eSkateboardPower.ComboMultiplier));
		// The board's trail is a spawned clone, parented to the board and already playing.
		ParticleSystem lTrail = HugoController.Instance.TrailEmitter;
		Assert.Equal("SkateboardTrail(Clone)", lTrail.name);
		Assert.Equal(CharacterManager.Instance.m_Skateboard.transform, lTrail.transform.parent);
		Assert.True(lTrail.isPlaying);
	}

	[Fact]
	public void APurchaseIsFoundByTheItemsIdAndByTheNameOfItsStoreItem()
	{
		Start();
		// CheckPurchase accepts either the item's id or its store name. Cowboy_Torso, never
		// bought, stays false.
		Assert.False(User.Instance.CheckPurchase("Cowboy_Hat"));
		User.Instance.Purchase(Id("Hat", "Cowboy_Hat"));
		Assert.True(User.Instance.CheckPurchase("Cowboy_Hat"));
		Assert.True(User.Instance.CheckPurchase(Id("Hat", "Cowboy_Hat")));
		Assert.False(User.Instance.CheckPurchase("Cowboy_Torso"));
	}

	[Fact]
	public void AFilterPreviewedFromItsItemIsTakenOffOnLeavingAndOnceBoughtIsWornAtTheNextStart()
	{
		// At LOW level the Old Movie filter previews as the grayscale component.
		string lData = Start(null, "LOW");
		UICharacter lLocker = Object.FindObjectOfType<UICharacter>();
		// Screen_PreviewItem is called directly instead of tapping through the locker.
		lLocker.Screen_PreviewItem(Id("Filter", "OldMovie_Filter"));
		EngineHost.RunFrames(3);
		Assert.Equal("Old Movie", Text("ManagedLabel CharacterTitle"));
		Assert.IsType<CameraFilterPack_Color_GrayScale>(Filter());

		// Leaving the locker removes the previewed filter from the camera.
		Escape();
		Assert.Null(Filter());
		Assert.Contains("Log: [CameraFilterPack] CameraFilterPack_Color_GrayScale removed from MainCamera", EngineHost.Log);

		// 400 coins pay for the filter here. Buying it saves it as Outfit_Filter, and the next
		// start adds it to the camera.
		User.Instance.SetSetting("Currency_Coins", 400);
		lLocker.Screen_PreviewItem(Id("Filter", "OldMovie_Filter"));
		EngineHost.RunFrames(3);
		Tap("ManagedButton CharacterBuy");
		Assert.Equal("OldMovie_Filter", Setting("Outfit_Filter"));
		Start(lData, "LOW");
		Assert.IsType<CameraFilterPack_Color_GrayScale>(Filter());
		Assert.Contains("Log: [CameraFilterPack] CameraFilterPack_Color_GrayScale added to MainCamera", EngineHost.Log);
	}

	[Fact]
	public void TheDaysEventMarksTheItemsItFeaturesOrLendsAndOffersTheLentOnesForFree()
	{
		TestHost.Start();
		// The test expects featured item 1502 to mark Skateboard02 and trial item 1201 to mark
		// Cowboy_Hat. The trial item then offers a free trial in place of a buy button.
		EngineHost.SetServerData("GetBulletins", "{\"Bulletins\": [{\"Type\": \"DailyEventCharacterBonus\", \"Character\": 0, \"Items\": [1502], \"TrialItems\": [1201], \"EndTimestamp\": 4102444800000}]}");
		EngineHost.LoadView("Main");
		EngineHost.RunFrames(180);
		Tap("ManagedButton Characters");
		Tap("ManagedButton Character_Skateboards");
		Assert.Equal(new[] { "Skateboard_" + Id("Skateboard", "Skateboard02") }, Marked());
		Tap("ManagedButton Character_Outfits");
		Tap("ManagedButton Hat");
		Assert.Equal(new[] { "Hat_" + Id("Hat", "Cowboy_Hat") }, Marked());
		Drag(-200f);
		Assert.True(Shown("ManagedButton CharacterFreeTrial"));
		Assert.False(Shown("ManagedButton CharacterBuy"));
	}

	/// <summary>
	/// Returns the names of grid tiles whose DailyEvent sprite is active, in grid order. Every tile
	/// must have that child, or Find returns null.
	/// </summary>
	static string[] Marked()
	{
		Transform lGrid = UI.Instance.GetPanel("ScrollView").transform.Find("ItemGrid");
		return lGrid.Cast<Transform>().Where(t => t.Find("Sprite DailyEvent").gameObject.activeSelf).Select(t => t.name).ToArray();
	}

	[Fact]
	public void ShortOfCoinsTheAppStoreIsAskedForAPackAndAPaidOneBuysTheBoard()
	{
		Start();
		// 100 coins are 400 short of the board, so the buy goes to the app store for
		// CoinPack_Small.
		User.Instance.SetSetting("Currency_Coins", 100);
		Tap("ManagedButton Characters");
		Tap("ManagedButton Character_Skateboards");
		Drag(-400f);
		Tap("ManagedButton CharacterBuy");
		// While the pack is unpaid, coins stay at 100 and the buy button stays.
		Assert.Contains("Log: [AppStore] CoinPack_Small unpaid", EngineHost.Log);
		Assert.True(Shown("ManagedButton CharacterBuy"));
		Assert.Equal(100, Coins());

		// Once paid, the pack covers the board: 100 + 1000 − 500 = 600, so the pack gives 1000
		// coins.
		AppStore.SetPaid("CoinPack_Small");
		Tap("ManagedButton CharacterBuy");
		Assert.Equal(600, Coins());
		Assert.Equal("Skateboard02", Setting("Outfit_Ronaldo_Skateboard"));
		Assert.True(Shown("ManagedButton Character Selected"));
	}

	[Fact]
	public void AFilterIsTheHighestVersionTheDeviceReachesAndNoneOrNoFilterAddsNothing()
	{
		Start(null, "MEDIUM");
		// Retro has LOW, MEDIUM and HIGH versions, Fancy only HIGH, and Plain uses the "No Filter"
		// component.
		EngineHost.SetField("CameraFilterManager", "CameraFilterManager", "AllFilters", "["
			+ "{\"FilterName\": \"Retro\", \"filterType\": {\"FilterComponent\": \"CameraFilterPack_Color_Sepia\"}, \"performance\": \"LOW\"},"
			+ "{\"FilterName\": \"Retro\", \"filterType\": {\"FilterComponent\": \"CameraFilterPack_Color_RGB\"}, \"filterColor\": [1, 0, 0, 1], \"performance\": \"MEDIUM\"},"
			+ "{\"FilterName\": \"Retro\", \"filterType\": {\"FilterComponent\": \"CameraFilterPack_TV_Old_Movie\"}, \"performance\": \"HIGH\"},"
			+ "{\"FilterName\": \"Fancy\", \"filterType\": {\"FilterComponent\": \"CameraFilterPack_TV_Old_Movie\"}, \"performance\": \"HIGH\"},"
			+ "{\"FilterName\": \"Plain\", \"filterType\": {\"FilterComponent\": \"No Filter\"}, \"performance\": \"LOW\"}]");
		// At MEDIUM the MEDIUM Retro is chosen, not the HIGH one, and it carries its red
		// filterColor.
		CameraFilterManager.Instance.AttachFilter("Retro");
		Assert.Equal(new Color(1, 0, 0, 1), Assert.IsType<CameraFilterPack_Color_RGB>(Filter()).ColorRGB);

		PerformanceDetector.Instance.performanceLevel = PerformanceDetector.PerformanceLevel.LOW;
		CameraFilterManager.Instance.AttachFilter("Retro");
		EngineHost.RunFrames(1);
		// At LOW the LOW Retro, sepia, is used.
		Assert.IsType<CameraFilterPack_Color_Sepia>(Filter());

		// Fancy has no version at or below LOW, so no filter is added. Plain's "No Filter"
		// component adds none either.
		CameraFilterManager.Instance.AttachFilter("Fancy");
		EngineHost.RunFrames(1);
		Assert.Null(Filter());
		CameraFilterManager.Instance.AttachFilter("Plain");
		EngineHost.RunFrames(1);
		Assert.Null(Filter());
	}

	[Fact]
	public void WithoutStoreDataTheLockerSaysSoAndStaysShut()
	{
		// The overlay's Store.json is an empty object, so the store has no item data.
		string lOverlay = System.IO.Directory.CreateTempSubdirectory().FullName;
		System.IO.File.WriteAllText(System.IO.Path.Combine(lOverlay, "Store.json"), "{}");
		TestHost.Start();
		// The overlay is set after TestHost.Start and before the view loads, so the store reads it
		// at start-up.
		EngineHost.OverlayPath = lOverlay;
		EngineHost.LoadView("Main");
		EngineHost.RunFrames(180);
		Tap("ManagedButton Characters");
		Assert.Equal(LocalisationManager.Instance.GetLocalisation("Error_NoStoreData"), Text("ManagedLabel MessageText"));
		Assert.False(UI.Instance.GetPanel("CharacterRoot").gameObject.activeSelf);
	}

	[Fact]
	public void AShuffleBagGivesEachValueOnceARound()
	{
		ShuffleBag<int> lBag = new ShuffleBag<int>(new[] { 1, 2, 3, 4 });
		for (int lRound = 0; lRound < 3; lRound++)
		{
			// Each round of four draws must give 1 to 4 once each, in any order, and this is
			// checked over three rounds.
			Assert.Equal(new[] { 1, 2, 3, 4 }, Enumerable.Range(0, 4).Select(i => lBag.Next()).OrderBy(v => v));
		}
	}
}
