using UnityEngine;

using SelnoRelClient.Ad.Core;
using SelnoRelClient.Ad.Properties;
using SelnoRelClient.Core;
using SelnoRelClient.Core.User;
using SelnoRelClient.HugoTrollRace2.Core;
using SelnoRelClient.HugoTrollRace2.Properties;
using SelnoRelClient.HugoTrollRace2.StoreItems;
using SelnoRelClient.MyAnalytics.Core;
using SelnoRelClient.Properties;
using SelnoRelClient.Schedule.Core;
using SelnoRelClient.Store.Core;
using SelnoRelClient.HugoTrollRace2.Properties.Monster;
using System.Collections.Generic;
using SelnoRelClient.Facebook.SignIn;

public class UICharacter : UIScreen
{
	public GameObject m_CharacterItem = null;
	public GameObject m_SkateboardItem = null;
	public GameObject m_SkateboardHelpItem = null;
	public GameObject m_OutfitItem = null;
	public Animation m_GrindRailPower = null;

	public UIGrid m_ItemGrid = null;
	public Transform[] m_CharacterSelectPosition = null;
	public Vector2 m_FocalPostion = new Vector2(0, 0);
	public float m_ThumbnailScale = 1.5f;

	private int m_CurrentCharacter = 0;
	private int m_SelectedCharacter = 0;
	private int m_CurrentEquipItem = 0;
	private StoreItem m_CurrentCItem = null;
	private string m_CurrentCategory = string.Empty;
	
	private ExitCallback m_ExitCallback = null;
	private OutfitItemDisplayCallback m_ItemDisplayCallback = null;

	private UICenterOnChild	m_CenterOnChild = null;
	private UIScrollView	m_ScrollView = null;
	private GridMagnify	m_GridMagnify = null;
	private Transform		m_ThumbnailTransform = null;

	private int 			m_Tokens = 0;

	private enum eUpgradeState
	{
		Disable,
		Buy,
		On,
		Off,
		Facebook,
		Collect

	}

	//animations
	ShuffleBag<string> m_SkateboardSwitchAnimations = new ShuffleBag<string>(new string[] { "BoardSwitch01", "BoardSwitch02" });
	ShuffleBag<string> m_SkateboardTwitchAnimations = new ShuffleBag<string>(new string[] { "BoardTwitch01", "BoardTwitch02", "BoardTwitch01", "BoardTwitch02" });

	#region CSMain

	public void Screen_Characters()
	{
		Init();
		if( SingletonMonoBehaviour<StoreManager>.Instance.StoreFrontList != null )
		{
			Screen_CharacterSelect();
		}
		SingletonMonoBehaviour<GameController>.Instance.BackButtonFN = Screen_CharactersExit;
	}

	public void Screen_PreviewItem( int lItemID )
	{
		m_SelectedCharacter = m_CurrentCharacter = SingletonMonoBehaviour<CharacterManager>.Instance.CharacterIndex;

		if( SingletonMonoBehaviour<StoreManager>.Instance.StoreFrontList != null )
		{
			StoreItem lItem = SingletonMonoBehaviour<StoreManager>.Instance.FindItemID( lItemID );

			//preview the correct character
			if( lItem.CheckCharacter( SingletonMonoBehaviour<CharacterManager>.Instance.CharacterNames[m_CurrentCharacter] ) == false )
			{
				for( int i = 0; i < SingletonMonoBehaviour<CharacterManager>.Instance.CharacterNames.Length; i++ )
				{
					if( lItem.CheckCharacter( SingletonMonoBehaviour<CharacterManager>.Instance.CharacterNames[i] ) == true )
					{
						m_CurrentCharacter = i;
						ChangeCharacter();
						SaveCharacter();
						break;
					}
				}
			}
		}

		Init();
		if( SingletonMonoBehaviour<StoreManager>.Instance.StoreFrontList != null )
		{
			StoreFront lStoreFront = SingletonMonoBehaviour<StoreManager>.Instance.FindStoreFront( lItemID );
			if( lStoreFront.Name == "Skateboard" )
			{
				Screen_SkateboardsFocus( lItemID );	
			}
			else
			{
				Screen_Outfit();
				m_CurrentCategory = lStoreFront.Name;
				this.CancelInvokeFF( "OutfitStartInvoke" );
				this.CancelInvokeFF("OutfitCatagoryFocus");
				this.InvokeFrameFF( "OutfitCatagoryFocus", 1, m_CurrentCategory, lItemID );
			}
		}
		SingletonMonoBehaviour<GameController>.Instance.BackButtonFN = Screen_CharactersExit;

	}

	void Init()
	{
		DisplayPanel( "MainMenu" , false);

		if( SingletonMonoBehaviour<StoreManager>.Instance.StoreFrontList == null )
		{
			SingletonUIPanel<Message>.Instance.DisplaySimpleMessage( SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation( LocalisationEnum.Error_Title.ToString() ), 
			                          SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation( LocalisationEnum.Error_NoStoreData.ToString() ), 
			                          null );
		}
		else
		{
			//other init
			DisplayPanel( "CharacterRoot", true );
			SingletonMonoBehaviour<CutsceneManager>.Instance.StopCutscene();
			SingletonMonoBehaviour<CutsceneManager>.Instance.CutsceneCameraGameObject = true;
			SingletonMonoBehaviour<CutsceneManager>.Instance.CutsceneCamera.depth = 15;
			SingletonMonoBehaviour<CutsceneManager>.Instance.CameraCenterFocalPosition = m_FocalPostion;

			//carousal
			m_CenterOnChild = m_ItemGrid.GetComponent<UICenterOnChild>();
			m_CenterOnChild.onCenter = CenterCallback;

			m_ScrollView = m_ItemGrid.transform.parent.GetComponent<UIScrollView>();
			m_ScrollView.onDragStarted = StartDragCallback;

			m_GridMagnify = m_ItemGrid.GetComponent<GridMagnify>();

			m_SelectedCharacter = m_CurrentCharacter = SingletonMonoBehaviour<CharacterManager>.Instance.CharacterIndex;
			ChangeCharacter();

			SingletonMonoBehaviour<HugoController>.Instance.AnimationPrefix = HugoController.eAnimationPrefix.Outfits;
			SingletonMonoBehaviour<HugoController>.Instance.PlayAnimation("Idle");
		
			GetTokens();
		}

		FacebookLoginManager.Singleton.FacebookLoginComplete += FacebookLoginComplete;
	}

	public void Screen_CharactersExit()
	{
		ExitLastScreen();

		DisplayPanel( "CharacterRoot", false );
		SingletonMonoBehaviour<CutsceneManager>.Instance.StopCutscene();

		DisableParticleSystem();
		UiInstance.FrontendCharacterUpdate();
		DisplayPanel( "MainMenu", true );

		ClearUpAssets();

        if (SingletonMonoBehaviour<GameController>.Instance.state == GameController.State.MainMenu)
        {
            SingletonMonoBehaviour<UI>.Instance.ShowInterstitial();
        }


		FacebookLoginManager.Singleton.FacebookLoginComplete -= FacebookLoginComplete;
		SingletonMonoBehaviour<GameController>.Instance.BackButtonFN = SingletonMonoBehaviour<UI>.Instance.ExitApplicationCallback;
	}

	void FacebookLoginComplete(FuzzNetClient.Facebook.SignIn.ConnectFacebook request)
	{
		if (GetButton("ManagedButton CharacterFacebook").gameObject.activeInHierarchy == true)
		{
			m_ItemDisplayCallback(m_ThumbnailTransform.gameObject.name);
		}

		for (int i = 0; i < 3; i++)
		{
			if (GetButton(string.Format("ManagedButton Upgrade{0} Facebook",i)).gameObject.activeInHierarchy == true)
			{
				SkateboardPowers();
			}
		}
	}

	void ExitLastScreen()
	{
		if( m_ExitCallback != null )
		{
			m_ExitCallback();
			m_ExitCallback = null;
		}
		m_ItemGrid.gameObject.DestroyChildren();
	}

	void CenterCallback( GameObject lGo )
	{
		StartDragCallback();
		m_ThumbnailTransform = lGo.transform;
		UITexture lTexture = m_ThumbnailTransform.GetComponent<UITexture>();
		lTexture.depth = 4;

		if( m_ItemDisplayCallback != null )
		{
			m_ItemDisplayCallback( lGo.name );
		}
	}

	void StartDragCallback()
	{
		if( m_ThumbnailTransform != null )
		{
			UITexture lTexture = m_ThumbnailTransform.GetComponent<UITexture>();
			lTexture.depth = 1;
		}
	}
	
	public bool BadgeActiveHandler_CurrentStoreItem( StoreItem lStoreItem ) { return ( lStoreItem == m_CurrentCItem ); }
	public bool BadgeActiveHandler_CharacterIs( string pCharacterName ) { return pCharacterName == null || pCharacterName == SingletonMonoBehaviour<CharacterManager>.Instance.CharacterName; }

	#endregion

	//
	// OUTFITS
	//
	#region OUTFIT

	public void Screen_Outfit()
	{
		ExitLastScreen();
		m_ExitCallback = OutfitExitCallback;

		GetButton( "ManagedButton Character_Outfits" ).GetComponentInChildren<RazzleDazzle>().SetActive( true);

		//carousal
		m_CenterOnChild.onFinished = Outfit_CenterFinishCallback;
		m_ItemGrid.onReposition = ShowOutfitItemPanel;
		m_ItemDisplayCallback = OutfitItemDisplay;

		ResetMainButtons();
		GetButton( "ManagedButton CharacterSelect" ).onClick = new List<EventDelegate>() { new EventDelegate( this, "Outfit_EquipCallback" ) };
		GetButton( "ManagedButton CharacterFreeTrial" ).onClick = new List<EventDelegate>() { new EventDelegate( this, "Outfit_EquipCallback" ) };

		GetButton( "ManagedButton CharacterBuy" ).onClick = new List<EventDelegate>() { new EventDelegate( this, "Outfit_BuyCallback" ) };
		GetButton( "ManagedButton CharacterCollect" ).onClick = new List<EventDelegate>() { new EventDelegate( this, "Outfit_BuyCallback" ) };

		GetLabel( "ManagedLabel CharacterTitle" ).enabled = true;

		GetButton( "ManagedButton Filter" ).gameObject.SetActive( false );

		SingletonMonoBehaviour<HugoController>.Instance.PlayAnimation("Idle");

        m_CurrentCategory = string.Empty;
		this.InvokeFrameFF("OutfitCatagoryFocus", 1, "Torso", -1 );

		DisplayPanel("Outfits", true);

		#if !UNITY_WSA_8_1
		SingletonMonoBehaviour<CharacterManager>.Instance.Begin_Twitch();
		#endif
	}

	void OutfitExitCallback()
	{
		UpdateButtonSprite(string.Format("ManagedButton {0}", m_CurrentCategory), "grey_box");
		DisplayPanel("Outfits", false);
		GetButton("ManagedButton Character_Outfits").GetComponentInChildren<RazzleDazzle>().SetActive(false);
		SingletonMonoBehaviour<CharacterManager>.Instance.RefreshCharacter();
		Resources.UnloadUnusedAssets();

		this.CancelInvokeFF("OutfitCatagoryFocus");
		#if !UNITY_WSA_8_1
		SingletonMonoBehaviour<CharacterManager>.Instance.End_Twitch();
		#endif
	}

	void OutfitCatagoryCallback()
	{
		//old catagory 
		UpdateButtonSprite(string.Format("ManagedButton {0}", m_CurrentCategory), "grey_box");
		
		OutfitCatagoryFocus( UIButton.current.name.Split(' ')[1] );
	}

	public void OutfitCatagoryFocus( string lCategory, int lItemFocus = -1 )
	{
		if (string.IsNullOrEmpty(m_CurrentCategory) == false)
		{
			if (m_CurrentCategory != "Filter")
			{
				CharacterManager.eAvatarSegments lAvatarSeg = (CharacterManager.eAvatarSegments)System.Enum.Parse(typeof(CharacterManager.eAvatarSegments), m_CurrentCategory);
	            SingletonMonoBehaviour<CharacterManager>.Instance.LoadItem(lAvatarSeg);
			}
		}
		//new catagory
		m_CurrentCategory = lCategory;
		
		UpdateButtonSprite(string.Format("ManagedButton {0}", m_CurrentCategory), "grey_dark_box");//help the user know what catagory option is selected

		//grid stuff
		m_ItemGrid.gameObject.DestroyChildren();
		StoreFront lStoreFront = SingletonMonoBehaviour<StoreManager>.Instance.FindStoreFront( lCategory );
 		
		GameObject lItemGo = null;
		Transform lItem = null;

		string lThumbnailPath = string.Empty;
		string lCharacterName = SingletonMonoBehaviour<CharacterManager>.Instance.CharacterName;

		string lEquippedItem = string.Empty;

		//equipped item
		if (m_CurrentCategory == "Filter")
		{
			SingletonMonoBehaviour<User>.Instance.GetSetting( string.Format( "Outfit_{0}", m_CurrentCategory ), out lEquippedItem );
		}
		else
		{
			SingletonMonoBehaviour<User>.Instance.GetSetting( string.Format( "Outfit_{0}_{1}", lCharacterName, m_CurrentCategory ), out lEquippedItem );
		}
		
		foreach( StoreItem lStoreItem in lStoreFront.Items )
		{
			//enabled
			if( lStoreItem.ItemEnabled == false ) continue;

			//character
			if( lStoreItem.CheckCharacter( lCharacterName ) == false ) continue;

			//names
			if (CharacterManager.CheckHidden(lStoreItem) == true) continue;
            if ( lStoreItem.CheckPerformance() == false ) continue;

			lItemGo = Instantiate(m_OutfitItem);
			lItemGo.name = string.Format( "{0}_{1}", lCategory, lStoreItem.ItemId.ToString() );
			lItem = lItemGo.transform;
			Generic.ObjectAttach(lItem, m_ItemGrid.transform);

			//thumbnail
			if (m_CurrentCategory == "Filter")
			{
				lThumbnailPath = lStoreItem.GetGenericThumbnailPath();
			}
			else
			{
				lThumbnailPath = lStoreItem.GetThumbnailPath(lCharacterName);
			}

			lItem.GetComponent<UITexture>().mainTexture = (Texture2D)Resources.Load(lThumbnailPath, typeof(Texture2D));

			//offscreen prep
			PrepareOutfitItem( lItem, lStoreItem );

			//equiped
			if (lEquippedItem == lStoreItem.Name)
			{
				m_CurrentEquipItem = lStoreItem.ItemId;

				if( lItemFocus == -1 )
				{
					lItemFocus = lStoreItem.ItemId;
				}
			}
			//focus
			if( lItemFocus == lStoreItem.ItemId )
			{
				OutfitItemDisplay( lItemGo.name );
				m_ThumbnailTransform = lItemGo.transform;
			}
		}

		m_ItemGrid.repositionNow = true;
		m_ItemGrid.Reposition();
		m_ItemGrid.transform.parent.GetComponent<UIScrollView>().ResetPosition();

		m_GridMagnify.Init();
		SingletonMonoBehaviour<BadgeManager>.Instance.RefreshBadgesForScreen( GetPanel( "CharacterRoot" ) );
		SingletonMonoBehaviour<BadgeManager>.Instance.RefreshBadgesForScreen( GetPanel( "Outfits" ) );
		SingletonMonoBehaviour<BadgeManager>.Instance.RefreshBadgeVisibility();
	}

	void ShowOutfitItemPanel()
	{
		if( m_ThumbnailTransform != null )
		{
			m_CenterOnChild.CenterOn( m_ThumbnailTransform );
		}
	}

	void OutfitItemDisplay( string lName )
	{
		string[] lNames = lName.Split ('_');
		int lId = int.Parse( lNames[1] );

		StoreItem lStoreItem = SingletonMonoBehaviour<StoreManager>.Instance.FindItemID( m_CurrentCategory, lId );
		m_CurrentCItem = lStoreItem;

		// refresh description
		Transform lItemPanel = GetPanel( "Outfits" ).transform.FindChild( "SelectionPanel/ItemPanel" );
		GetLabel("ManagedLabel CharacterTitle").text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(lStoreItem.Name.Replace( "_" + m_CurrentCategory, string.Empty ) );
		
		OutfitPowerManager.OutfitPower lOutfitPower = SingletonMonoBehaviour<OutfitPowerManager>.Instance.GetPower( lStoreItem.Name );
		if( lOutfitPower != null && lOutfitPower.m_PowerType != eOutfitPower.None )
		{
			GetLabel("ManagedLabel CharacterPower").text = string.Format( SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation( "OutfitPower_" + lOutfitPower.m_PowerType.ToString() ), lOutfitPower.m_Value.ToString() );
			GetLabel("ManagedLabel CharacterPower").enabled = true;
		}
		else
		{
			GetLabel("ManagedLabel CharacterPower").enabled = false;
		}

		GetButton( "ManagedButton CharacterSelect" ).gameObject.SetActive( false );
		GetButton( "ManagedButton CharacterBuy" ).gameObject.SetActive( false );
		GetButton( "ManagedButton Character Selected" ).gameObject.SetActive( false );
		GetButton( "ManagedButton CharacterToken" ).gameObject.SetActive( false );
		GetButton( "ManagedButton CharacterFacebook" ).gameObject.SetActive( false );
		GetButton( "ManagedButton CharacterCollect" ).gameObject.SetActive( false );
		GetButton( "ManagedButton CharacterFreeTrial" ).gameObject.SetActive( false );

		if (SingletonMonoBehaviour<User>.Instance.CheckPurchase(lStoreItem.ItemId) || lStoreItem.Costs.Length == 0 || lStoreItem.Costs[0] is FacebookPackage && FacebookLoginManager.Singleton.IsLoggedIn() == true)
		{
			if(  lStoreItem.ItemId == m_CurrentEquipItem )
			{
				GetButton( "ManagedButton Character Selected" ).gameObject.SetActive( true );
			}
			else
			{
				GetButton( "ManagedButton CharacterSelect" ).gameObject.SetActive( true );
			}
		}
        else if ( SingletonMonoBehaviour<CharacterManager>.Instance.CheckGift( lStoreItem ) == true )
        {
            GetButton( "ManagedButton CharacterCollect" ).gameObject.SetActive( true );
            GetButton( "ManagedButton CharacterCollect" ).GetComponentInChildren<UIPlaySound>().audioClip = UiInstance.m_StoreAudioIAPSpend;

        }
		else if (SingletonMonoBehaviour<DailyEventManager>.Instance.currentEvent != null && SingletonMonoBehaviour<DailyEventManager>.Instance.currentEvent.IsItemTrial(lStoreItem.ItemId))
		{
			GetButton( "ManagedButton CharacterFreeTrial" ).gameObject.SetActive( true );
			GetButton( "ManagedButton CharacterFreeTrial" ).GetComponentInChildren<UIPlaySound>().audioClip = UiInstance.m_StoreAudioIAPSpend;
		}
		else
		{
			if( lStoreItem.Costs[0] is CoinPackage )
			{
				SetOutfitCost( ((CoinPackage)lStoreItem.Costs[0]).Coins.ToString(), lStoreItem.IsDiscounted );
				GetSprite( "ManagedSprite OutfitCostGems" ).gameObject.SetActive( false );
				GetSprite( "ManagedSprite OutfitCostCoins" ).gameObject.SetActive( true );

				GetButton( "ManagedButton CharacterBuy" ).gameObject.SetActive( true );
				GetButton( "ManagedButton CharacterBuy" ).GetComponentInChildren<UIPlaySound>().audioClip = UiInstance.m_StoreAudioCoinsSpend;
			}
			else if( lStoreItem.Costs[0] is GemPackage )
			{
				SetOutfitCost( ((GemPackage)lStoreItem.Costs[0]).Gems.ToString(), lStoreItem.IsDiscounted );
				GetSprite( "ManagedSprite OutfitCostGems" ).gameObject.SetActive( true );
				GetSprite( "ManagedSprite OutfitCostCoins" ).gameObject.SetActive( false );

				GetButton( "ManagedButton CharacterBuy" ).gameObject.SetActive( true );
				GetButton( "ManagedButton CharacterBuy" ).GetComponentInChildren<UIPlaySound>().audioClip = UiInstance.m_StoreAudioGemsSpend;
			}
			else if( lStoreItem.Costs[0] is TokenPackage )
			{
				GetLabel( "ManagedLabel OutfitToken" ).text = string.Format( "{0}/{1}", m_Tokens.ToString(), ((TokenPackage)lStoreItem.Costs[0]).Tokens.ToString() );
				
				switch( SingletonMonoBehaviour<CharacterManager>.Instance.CharacterName )
				{
					case "Hugo":
						GetSprite( "ManagedSprite OutfitToken" ).spriteName = "Icon_InGame_Chip";
						break;
					case "Ronaldo":
						GetSprite( "ManagedSprite OutfitToken" ).spriteName = "Icon_InGame_Chip_cr7";
						break;
				}

				GetButton( "ManagedButton CharacterToken" ).gameObject.SetActive( true );
			}
			//facebook
			else if (lStoreItem.Costs[0] is FacebookPackage)
			{
				GetButton("ManagedButton CharacterFacebook").gameObject.SetActive(true);
			}
		}


		SingletonMonoBehaviour<BadgeManager>.Instance.RefreshBadgeVisibility();
	}

	void Outfit_CenterFinishCallback()
	{
		if( m_CurrentCategory == "Filter" )
		{
			SingletonMonoBehaviour<CharacterManager>.Instance.ChangeFilter( m_CurrentCItem.Name );
		}
		else
		{
            SingletonMonoBehaviour<CharacterManager>.Instance.ChangeItem(m_CurrentCategory, m_CurrentCItem.Name);
		}
		SingletonMonoBehaviour<CharacterManager>.Instance.RenderAvatar();
		if( SingletonMonoBehaviour<HugoController>.Instance.IsAnimationPlaying( "Idle" ) == true )
		{
			//select anim
			switch( m_CurrentCategory ) 
			{ 
				case "Hat" : 
				case "Filter" : 
				case "Accessory" : 
					SingletonMonoBehaviour<HugoController>.Instance.PlayAnimation( "ShuffleUp" );
					break; 
				default : 
					SingletonMonoBehaviour<HugoController>.Instance.PlayAnimation( "ShuffleDown" );                
					break; 
			}
			SingletonMonoBehaviour<HugoController>.Instance.PlayAnimationQueued( "Idle" );
		}
	}

	public void Outfit_EquipCallback()
	{
		if( m_CurrentCategory == "Filter" )
		{
			SingletonMonoBehaviour<User>.Instance.SetSetting( string.Format( "Outfit_{0}", m_CurrentCategory ), m_CurrentCItem.Name );
		}
		else
		{
			SingletonMonoBehaviour<User>.Instance.SetSetting( string.Format( "Outfit_{0}_{1}", SingletonMonoBehaviour<CharacterManager>.Instance.CharacterName, m_CurrentCategory ), m_CurrentCItem.Name );
		}

		m_CurrentEquipItem = m_CurrentCItem.ItemId;
		OutfitItemDisplay( string.Format( "{0}_{1}", m_CurrentCategory, m_CurrentCItem.ItemId ) ); 		
		
		//select anim
		switch( m_CurrentCategory ) 
		{ 
			case "Hat" : 
			case "Accessory" : 
				SingletonMonoBehaviour<HugoController>.Instance.PlayAnimation( "EquipUp" );
				break; 
			default : 
				SingletonMonoBehaviour<HugoController>.Instance.PlayAnimation( "EquipDown" );                
				break; 
		}
		SingletonMonoBehaviour<HugoController>.Instance.PlayAnimationQueued( "Idle" );
		GetButton( "ManagedButton Character Selected" ).gameObject.SetActive( true );

		// analytics
		string eventName = "Cosmetic_Equip";
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		parameters.Add(m_CurrentCategory, m_CurrentCItem.ItemId.ToString());
		MetricsManager.LogEventWithParameters(eventName, parameters);
	}

	public void Outfit_BuyCallback()
	{
		if( SingletonMonoBehaviour<StoreManager>.Instance.Purchase( m_CurrentCItem, Outfit_BuyCallback ) == true )
		{
			Purchase( m_CurrentCItem );
			GetButton( "ManagedButton CharacterBuy" ).gameObject.SetActive( false );
			OutfitItemDisplay( string.Format( "{0}_{1}", m_CurrentCategory, m_CurrentCItem.ItemId ) );//refresh as free
			Outfit_EquipCallback();
			
			SingletonMonoBehaviour<HugoController>.Instance.PlayAnimation( "Purchase" );
			SingletonMonoBehaviour<HugoController>.Instance.PlayAnimationQueued( "Idle" );
		}
	}

	#endregion

	// 
	// CHARACTERS
	//
	#region CHARACTERS

	public void Screen_CharacterSelect()
	{
		ExitLastScreen();
		m_ExitCallback = CharacterSelectExitCallback;

		GetButton( "ManagedButton Character_Celebrity" ).GetComponentInChildren<RazzleDazzle>().SetActive( true);

		//carousal
		m_CenterOnChild.onFinished = Character_CenterFinishCallback;
		m_ItemGrid.onReposition = ShowCharacterPanel;
		m_ItemDisplayCallback = CharacterDisplay;

		ResetMainButtons();
		GetButton( "ManagedButton CharacterSelect" ).onClick = new List<EventDelegate>() { new EventDelegate( this, "CharacterSelect_EquipCallback" ) };
		GetButton( "ManagedButton CharacterLocked" ).onClick = new List<EventDelegate>() { new EventDelegate( this, "CharacterSelect_LockedCallback" ) };

		GetLabel( "ManagedLabel CharacterTitle2" ).enabled = true;
		GetLabel( "ManagedLabel CharacterTitle2" ).text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation("CharacterName" + m_CurrentCharacter.ToString());
		
		m_CurrentCategory = "Character";
		m_SelectedCharacter = m_CurrentCharacter = SingletonMonoBehaviour<CharacterManager>.Instance.m_CharacterIndex;


		GetButton( "ManagedButton CharacterSelect" ).gameObject.SetActive( false );
		GetButton( "ManagedButton CharacterFreeTrial" ).gameObject.SetActive( false );

		DisplayPanel( "CharacterSelect", true );

		this.InvokeFrameFF( "CharacterStartInvoke", 1 );
		#if !UNITY_WSA_8_1
		SingletonMonoBehaviour<CharacterManager>.Instance.Begin_Twitch();
		#endif
	}

	public void CharacterSelectExitCallback()
	{
		DisplayPanel( "CharacterSelect", false );
		GetButton( "ManagedButton Character_Celebrity" ).GetComponentInChildren<RazzleDazzle>().SetActive( false);

		//restore chosen sk8er
		m_CurrentCharacter = m_SelectedCharacter;
		ChangeCharacter();

		GetTokens();

		this.CancelInvokeFF( "CharacterStartInvoke" );
		#if !UNITY_WSA_8_1
		SingletonMonoBehaviour<CharacterManager>.Instance.End_Twitch();
		#endif

		GetLabel( "ManagedLabel CharacterTitle" ).enabled = true;
		GetLabel( "ManagedLabel CharacterTitle2" ).enabled = false;

		ClearUpAssets();
	}

	public void CharacterStartInvoke()
	{
		StoreFront lStoreFront = SingletonMonoBehaviour<StoreManager>.Instance.FindStoreFront( m_CurrentCategory );

		GameObject lItemGo = null;
		Transform lItem = null;
		string lThumbnailPath = string.Empty;
		for( int i = 0; i < lStoreFront.Items.Length; i++ )
		{
			StoreItem lStoreItem = lStoreFront.Items[i];
			if( lStoreFront.Items[i].ItemEnabled == false ) continue;

			lItemGo = Instantiate( m_OutfitItem );
			lItemGo.name = string.Format( "{0}_{1}", m_CurrentCategory, lStoreItem.ItemId.ToString() );
			lItem = lItemGo.transform;
			Generic.ObjectAttach( lItem, m_ItemGrid.transform );
			lThumbnailPath = string.Format( "Thumbnails/{0}", lStoreItem.Name );
			lItem.GetComponent<UITexture>().mainTexture = (Texture2D)Resources.Load( lThumbnailPath, typeof( Texture2D ) );
			
			if( SingletonMonoBehaviour<DailyEventManager>.Instance.currentEvent != null &&
				SingletonMonoBehaviour<DailyEventManager>.Instance.currentEvent.type == SelnoRelClient.HugoTrollRace2.DailyEventBulletins.DailyEventBulletin.eType.character )
			{
			    int currentTrialCharacter = ((SelnoRelClient.HugoTrollRace2.DailyEventBulletins.DailyEventCharacterBonus)SingletonMonoBehaviour<DailyEventManager>.Instance.currentEvent.bulletin).character;
				if( currentTrialCharacter == i )
				{
					lItem.GetComponentsInChildren<UIDailyEventItemOverlay>(true)[0].gameObject.SetActive( true );
				}
			}
			
			//equipped
			if( m_SelectedCharacter == i )
			{	
				m_CurrentEquipItem = lStoreItem.ItemId;
				OutfitItemDisplay( lItemGo.name );
				m_ThumbnailTransform = lItemGo.transform;
			}
		}

		m_ItemGrid.repositionNow = true;
		m_ItemGrid.Reposition();
		m_ItemGrid.transform.parent.GetComponent<UIScrollView>().ResetPosition();

		m_GridMagnify.Init();
		SingletonMonoBehaviour<BadgeManager>.Instance.RefreshBadgesForScreen( GetPanel( "CharacterRoot" ) );
	}

	void ShowCharacterPanel()
	{		
		if( m_ThumbnailTransform != null )
		{
			m_CenterOnChild.CenterOn( m_ThumbnailTransform );
		}
	}
	
	void CharacterDisplay( string lName )
	{
		string[] lNames = lName.Split ('_');
		int lId = int.Parse( lNames[1] );

		StoreItem lStoreItem = SingletonMonoBehaviour<StoreManager>.Instance.FindItemID( m_CurrentCategory, lId );
		m_CurrentCharacter = int.Parse( lStoreItem.Name.Replace( "Character", string.Empty ) );

		bool lUnlocked = true;

		//do the first one seperately
		if( m_CurrentCharacter == (int)eAvatar.Hugo )
		{
			SingletonMonoBehaviour<User>.Instance.GetSetting( "UnlockedHugo", out lUnlocked );
		}

		GetButton( "ManagedButton CharacterFreeTrial" ).gameObject.SetActive( false );

		// refresh buttons
		if( lUnlocked == true )
		{
			GetButton( "ManagedButton CharacterLocked" ).gameObject.SetActive( false );

			//equipped
			if( m_CurrentCharacter == m_SelectedCharacter )
			{
				GetButton( "ManagedButton CharacterSelect" ).gameObject.SetActive( false );
				GetButton( "ManagedButton Character Selected" ).gameObject.SetActive( true );
			}
			else
			{
				GetButton( "ManagedButton CharacterSelect" ).gameObject.SetActive( true );
				GetButton( "ManagedButton Character Selected" ).gameObject.SetActive( false );
			}
		}
		else
		{
			GetButton( "ManagedButton CharacterLocked" ).gameObject.SetActive( true );
			GetButton( "ManagedButton Character Selected" ).gameObject.SetActive( false );
			GetButton( "ManagedButton CharacterSelect" ).gameObject.SetActive( false );
		}

		// refresh description
		GetLabel( "ManagedLabel CharacterTitle2" ).text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation( "CharacterName" + m_CurrentCharacter.ToString() );

		//stats
		ChangeCharacter();

		SingletonMonoBehaviour<HugoController>.Instance.PlayAnimationInstant( "Idle" );

		int lStat = 0;
		SingletonMonoBehaviour<User>.Instance.GetSetting( string.Format( "GameStat_{0}_TotalDistance", SingletonMonoBehaviour<CharacterManager>.Instance.CharacterName ), out lStat );
		GetLabel( "ManagedLabel TotalDistance" ).text = lStat.ToString();

		SingletonMonoBehaviour<User>.Instance.GetSetting( string.Format( "GameStat_{0}_TotalCoins", SingletonMonoBehaviour<CharacterManager>.Instance.CharacterName ), out lStat );
		GetLabel( "ManagedLabel TotalCoins" ).text = lStat.ToString();

		SingletonMonoBehaviour<User>.Instance.GetSetting( string.Format( "GameStat_{0}_TopRun", SingletonMonoBehaviour<CharacterManager>.Instance.CharacterName ), out lStat );
		GetLabel( "ManagedLabel TopRun" ).text = lStat.ToString();

		GetTokens();
		GetLabel( "ManagedLabel TotalTokens" ).text = string.Format( "{0}/{1}", m_Tokens.ToString(), SingletonMonoBehaviour<CharacterManager>.Instance.MaxTokens.ToString() );
		
		SingletonMonoBehaviour<BadgeManager>.Instance.RefreshBadgeVisibility();
	}
	
	void Character_CenterFinishCallback()
	{
	}

	void GetTokens()
	{
		SingletonMonoBehaviour<User>.Instance.GetSetting( string.Format( "Tokens_{0}", SingletonMonoBehaviour<CharacterManager>.Instance.CharacterName ), out m_Tokens );
	}

	public void CharacterSelect_EquipCallback()
	{
		GetButton( "ManagedButton CharacterSelect" ).gameObject.SetActive( false );
		GetButton( "ManagedButton CharacterFreeTrial" ).gameObject.SetActive( false );

		SaveCharacter();
		SingletonMonoBehaviour<GameController>.Instance.CurrentCharacter = (GameController.Character)m_CurrentCharacter;

		SingletonMonoBehaviour<HugoController>.Instance.PlayAnimationInstant( "CharSelect" );
		SingletonMonoBehaviour<HugoController>.Instance.PlayAnimationQueued( "Idle" );

		GetButton( "ManagedButton Character Selected" ).gameObject.SetActive( true );
	}

	public void CharacterSelect_LockedCallback()
	{
		SingletonUIPanel<Message>.Instance.DisplaySimpleMessage( SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation( LocalisationEnum.Error_Title.ToString() ), 
			                          SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation( LocalisationEnum.Message_HugoLocked.ToString() ), 
			                          null );
	}

	#endregion

	//
	// SKATEBOARDS
	//

	#region SKATEBOARD

	public void Screen_Skateboards()
	{
		Screen_SkateboardsFocus();
	}

	public void Screen_SkateboardsFocus( int lFocusItemId = -1 )
	{
		ExitLastScreen();
		m_ExitCallback = Screen_SkateboardsExit;

		GetButton( "ManagedButton Character_Skateboards" ).GetComponentInChildren<RazzleDazzle>().SetActive( true);

		m_CurrentCategory = "Skateboard";

		ResetMainButtons();
		GetButton( "ManagedButton CharacterSelect" ).onClick = new List<EventDelegate>() { new EventDelegate( this, "Skateboard_EquipCallback" ) };
		GetButton( "ManagedButton CharacterFreeTrial" ).onClick = new List<EventDelegate>() { new EventDelegate( this, "Skateboard_EquipCallback" ) };

		GetButton( "ManagedButton CharacterBuy" ).onClick = new List<EventDelegate>() { new EventDelegate( this, "Skateboard_BuyCallback" ) };
		GetButton( "ManagedButton CharacterCollect" ).onClick = new List<EventDelegate>() { new EventDelegate( this, "Skateboard_BuyCallback" ) };

		GetLabel( "ManagedLabel CharacterTitle" ).enabled = true;

		//carousal
		m_CenterOnChild.onFinished = Skateboard_CenterFinishCallback;
		m_ItemGrid.onReposition = ShowSkateboardPanel;
		m_ItemDisplayCallback = SkateboardDisplay;

		SingletonMonoBehaviour<HugoController>.Instance.PlayAnimationInstant( "BoardCycle" );
		this.InvokeFrameFF( "SkateboardStartInvoke", 1, lFocusItemId );
		Invoke( "Skateboard_Twitch", Random.Range( 3, 5 ) );
	}

	public void SkateboardStartInvoke( int lFocusItemId )
	{
		StoreFront lStoreFront = SingletonMonoBehaviour<StoreManager>.Instance.FindStoreFront( m_CurrentCategory );

		GameObject lItemGo = null;
		Transform lItem = null;
		string lThumbnailPath = string.Empty;
		string lCharacterName = SingletonMonoBehaviour<CharacterManager>.Instance.CharacterName;

		//equip item
		string lCurrentSk8Board = string.Empty;
		SingletonMonoBehaviour<User>.Instance.GetSetting( string.Format( "Outfit_{0}_Skateboard", lCharacterName ), out lCurrentSk8Board );
		
		foreach( StoreItem lStoreItem in lStoreFront.Items )
		{
			if( lStoreItem.ItemEnabled == false ) continue;
			if( lStoreItem.CheckCharacter( lCharacterName ) == false ) continue;
			if( GetUpgrade( lStoreItem ) != 0 ) continue;

			lItemGo = Instantiate( m_OutfitItem );
			lItemGo.name = string.Format( "{0}_{1}", m_CurrentCategory, lStoreItem.ItemId.ToString() );
			lItem = lItemGo.transform;
			Generic.ObjectAttach( lItem, m_ItemGrid.transform );

			lThumbnailPath = string.Format( "Thumbnails/{0}", lStoreItem.Name );
			lItem.GetComponent<UITexture>().mainTexture = (Texture2D)Resources.Load( lThumbnailPath, typeof( Texture2D ) );

			PrepareOutfitItem( lItem, lStoreItem );

			if( lCurrentSk8Board == lStoreItem.Name )
			{
				m_CurrentEquipItem = lStoreItem.ItemId;
				if( lFocusItemId == -1 ) lFocusItemId = lStoreItem.ItemId;
			}
			if( lFocusItemId == lStoreItem.ItemId )
			{
				SkateboardDisplay( lItemGo.name );
				m_ThumbnailTransform = lItemGo.transform;
			}
		}

		m_ItemGrid.repositionNow = true;
		m_ItemGrid.Reposition();
		m_ItemGrid.transform.parent.GetComponent<UIScrollView>().ResetPosition();

		m_GridMagnify.Init();
		SingletonMonoBehaviour<BadgeManager>.Instance.RefreshBadgesForScreen( GetPanel( "CharacterRoot" ) );

		DisplayPanel( "Skateboards", true );
	}

	void PrepareOutfitItem( Transform lOutfitItem, StoreItem lStoreItem )
	{
		if( SingletonMonoBehaviour<User>.Instance.CheckPurchase( lStoreItem.ItemId ) || lStoreItem.Costs.Length == 0 )
		{
			lOutfitItem.FindChild("Sprite Owned").gameObject.SetActive( true );
		}
		if( SingletonMonoBehaviour<DailyEventManager>.Instance.currentEvent != null &&
			SingletonMonoBehaviour<DailyEventManager>.Instance.currentEvent.IsDailyEventItem(lStoreItem.ItemId) )
		{
			lOutfitItem.FindChild("Sprite DailyEvent").gameObject.SetActive( true );
		}
		if( lStoreItem.IsDiscounted )
		{
			UILabel lLabel = lOutfitItem.FindChild("Label Discount").GetComponentsInChildren<UILabel>(true)[0];
	    
		    if ( lStoreItem.coinDiscount > 0f && lStoreItem.coinDiscount < 1f )
		    {
		        lLabel.gameObject.SetActive( true );
				lLabel.text = string.Format( SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation( LocalisationEnum.CharacterMenu_PercentageOff.ToString() ), Mathf.RoundToInt( 100f * lStoreItem.coinDiscount ) );
			}
		    else if ( lStoreItem.gemDiscount > 0f && lStoreItem.gemDiscount < 1f )
		    {
		        lLabel.gameObject.SetActive( true );
				lLabel.text = string.Format( SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation( LocalisationEnum.CharacterMenu_PercentageOff.ToString() ), Mathf.RoundToInt( 100f * lStoreItem.gemDiscount ) );
		    }
	    }
	}

	void Screen_SkateboardsExit()
	{
		//called via ExitLastScreen
		GetButton( "ManagedButton Character_Skateboards" ).GetComponentInChildren<RazzleDazzle>().SetActive( false);
		DisplayPanel( "Skateboards", false );
		
		SingletonMonoBehaviour<CharacterManager>.Instance.RefreshSkateboard();
		Resources.UnloadUnusedAssets();

		if( SingletonMonoBehaviour<HugoController>.Instance.TrailEmitter != null )
		{
			SingletonMonoBehaviour<HugoController>.Instance.TrailEmitter.Stop();
		}
		
		this.CancelInvokeFF( "SkateboardStartInvoke" );
		EndTrailPreview();
		EndGrindPreview();
		CancelInvoke( "Skateboard_Twitch" );
		
		m_GrindRailPower.gameObject.SetActive( false );
	}

	void ShowSkateboardPanel()
	{		
		if( m_ThumbnailTransform != null )
		{
			m_CenterOnChild.CenterOn( m_ThumbnailTransform );
		}
	}

	void SkateboardDisplay( string lName )
	{
		string[] lNames = lName.Split ('_');
		int lId = int.Parse( lNames[1] );

		StoreItem lStoreItem = SingletonMonoBehaviour<StoreManager>.Instance.FindItemID( m_CurrentCategory, lId );
		m_CurrentCItem = lStoreItem;

		// refresh description
		GetLabel("ManagedLabel CharacterTitle").text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation( lStoreItem.Name );
		GetLabel("ManagedLabel CharacterDescription").text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation( lStoreItem.Name + "_Description" );
		GetLabel("ManagedLabel CharacterDescription").enabled = true;
		GetLabel("ManagedLabel CharacterPower").enabled = false;
		
		SkateboardPowers();

		GetButton( "ManagedButton CharacterFreeTrial" ).gameObject.SetActive( false );

		if( SingletonMonoBehaviour<User>.Instance.CheckPurchase( lStoreItem.ItemId ) || lStoreItem.Costs.Length == 0 )
		{
			GetButton( "ManagedButton CharacterBuy" ).gameObject.SetActive( false );
			if( lStoreItem.ItemId == m_CurrentEquipItem )
			{
				GetButton( "ManagedButton CharacterSelect" ).gameObject.SetActive( false );
				GetButton( "ManagedButton Character Selected" ).gameObject.SetActive( true );
			}
			else
			{
                if ( SingletonMonoBehaviour<DailyEventManager>.Instance.currentEvent != null && SingletonMonoBehaviour<DailyEventManager>.Instance.currentEvent.IsItemTrial(lStoreItem.ItemId) )
				{
					GetButton( "ManagedButton CharacterFreeTrial" ).gameObject.SetActive( true );
					GetButton( "ManagedButton CharacterSelect" ).gameObject.SetActive( false );
					GetButton( "ManagedButton Character Selected" ).gameObject.SetActive( false );
				}
				else
				{
					GetButton( "ManagedButton CharacterSelect" ).gameObject.SetActive( true );
					GetButton( "ManagedButton Character Selected" ).gameObject.SetActive( false );				
				}
			}
		}
		else
		{
			GetButton( "ManagedButton Character Selected" ).gameObject.SetActive( false );
			GetButton( "ManagedButton CharacterSelect" ).gameObject.SetActive( false );

            if ( SingletonMonoBehaviour<CharacterManager>.Instance.CheckGift( lStoreItem ) == true )
            {
                GetButton( "ManagedButton CharacterCollect" ).gameObject.SetActive( true );
                GetButton( "ManagedButton CharacterCollect" ).GetComponentInChildren<UIPlaySound>().audioClip = UiInstance.m_StoreAudioIAPSpend;
            }
            else if ( lStoreItem.Costs[0] is CoinPackage ) 
			{
				SetOutfitCost( ((CoinPackage)lStoreItem.Costs[0]).Coins.ToString(), lStoreItem.IsDiscounted );
                GetSprite("ManagedSprite OutfitCostGems").gameObject.SetActive( false );
                GetSprite("ManagedSprite OutfitCostCoins").gameObject.SetActive( true );

				GetButton( "ManagedButton CharacterBuy" ).gameObject.SetActive( true );
				GetButton( "ManagedButton CharacterBuy" ).GetComponentInChildren<UIPlaySound>().audioClip = UiInstance.m_StoreAudioCoinsSpend;
			}
			else if( lStoreItem.Costs[0] is GemPackage )
			{
				SetOutfitCost( ((GemPackage)lStoreItem.Costs[0]).Gems.ToString(), lStoreItem.IsDiscounted );
				GetSprite( "ManagedSprite OutfitCostGems" ).gameObject.SetActive( true );
				GetSprite( "ManagedSprite OutfitCostCoins" ).gameObject.SetActive( false );

				GetButton( "ManagedButton CharacterBuy" ).gameObject.SetActive( true );
				GetButton( "ManagedButton CharacterBuy" ).GetComponentInChildren<UIPlaySound>().audioClip = UiInstance.m_StoreAudioGemsSpend;
			}
		}


		SingletonMonoBehaviour<BadgeManager>.Instance.RefreshBadgeVisibility();
	}

	void SetOutfitCost( string pCost, bool pIsDiscount )
	{
		UILabel lOutfitCost = GetLabel( "ManagedLabel OutfitCost" );
		UILabel lOutfitCostInactive = GetLabel( "ManagedLabel DiscountCost" );
		UISprite lOutfitStar = GetSprite( "ManagedSprite Starburst" );
		
		lOutfitCost.text = pCost;
		lOutfitCostInactive.text = pCost;
		
		lOutfitCostInactive.gameObject.SetActive( pIsDiscount );
		lOutfitStar.gameObject.SetActive( pIsDiscount );
		lOutfitCost.gameObject.SetActive( ! pIsDiscount );
	}

	void SkateboardPowers()
	{
		EndGrindPreview();
		EndTrailPreview();

		StoreItem lStoreItem;
		int lCurrentSetting;
		SingletonMonoBehaviour<User>.Instance.GetSetting( string.Format( "Skateboard_Setting_{0}", m_CurrentCItem.Name ), out lCurrentSetting );

		OutfitPowerManager.SkateboardPower lSkateboardPower = null;
		bool lCanBuy = true;

		if( SingletonMonoBehaviour<DailyEventManager>.Instance.currentEvent != null &&
			SingletonMonoBehaviour<DailyEventManager>.Instance.currentEvent.IsItemTrial(m_CurrentCItem.ItemId) )
		{
			lCanBuy = SingletonMonoBehaviour<User>.Instance.CheckPurchase(m_CurrentCItem.ItemId);
		}
		
		for( int i = 0; i < 3; i++ )
		{
			lStoreItem = SingletonMonoBehaviour<StoreManager>.Instance.FindItemName( m_CurrentCategory, string.Format( "{0}_Upgrade{1}", m_CurrentCItem.Name, i ) );
			if( lStoreItem != null )
			{
				lSkateboardPower = SingletonMonoBehaviour<OutfitPowerManager>.Instance.GetSkateboardPower( lStoreItem.Name );
				if( lSkateboardPower.m_PowerType != eSkateboardPower.None )
				{
					GetSprite( "ManagedSprite Upgrade" + i.ToString() + "Icon" ).spriteName = string.Format( "boardpower_{0}", lSkateboardPower.m_PowerType.ToString() );
					UpdateButtonSprite( "ManagedButton Upgrade" + i.ToString() + " Background", "grey_box" );
					
					if (SingletonMonoBehaviour<User>.Instance.CheckPurchase(lStoreItem.ItemId))
					{
						if ((lCurrentSetting & (1 << i)) != 0)
						{
							UpgradeButtons(i, eUpgradeState.Off, lCanBuy);
						}
						else
						{
							UpgradeButtons(i, eUpgradeState.On, lCanBuy);
						}
					}
					else if ( SingletonMonoBehaviour<CharacterManager>.Instance.CheckGift( lStoreItem ) == true )
		            {
						UpgradeButtons(i, eUpgradeState.Collect, lCanBuy);
						GetButton( string.Format( "ManagedButton Upgrade{0} Collect", i ) ).GetComponent<UIPlaySound>().audioClip = UiInstance.m_StoreAudioIAPSpend;
		            }
					else if (lStoreItem.Costs[0] is CoinPackage)
					{
						UpgradeButtons(i, eUpgradeState.Buy, lCanBuy);
						GetLabel( string.Format( "ManagedLabel Upgrade{0}Cost", i ) ).text = ((CoinPackage)lStoreItem.Costs[0]).Coins.ToString();

		                GetSprite( string.Format( "ManagedSprite Upgrade{0}Gems", i ) ).gameObject.SetActive( false );
		                GetSprite( string.Format( "ManagedSprite Upgrade{0}Coins", i ) ).gameObject.SetActive( true );
						GetButton( string.Format( "ManagedButton Upgrade{0} Buy", i ) ).GetComponent<UIPlaySound>().audioClip = UiInstance.m_StoreAudioCoinsSpend;
					}
					else if (lStoreItem.Costs[0] is GemPackage)
					{
						UpgradeButtons(i, eUpgradeState.Buy, lCanBuy);
						GetLabel( string.Format( "ManagedLabel Upgrade{0}Cost", i ) ).text = ((GemPackage)lStoreItem.Costs[0]).Gems.ToString();

						GetSprite( string.Format( "ManagedSprite Upgrade{0}Gems", i ) ).gameObject.SetActive( true );
						GetSprite( string.Format( "ManagedSprite Upgrade{0}Coins", i ) ).gameObject.SetActive( false );
						GetButton( string.Format( "ManagedButton Upgrade{0} Buy", i ) ).GetComponent<UIPlaySound>().audioClip = UiInstance.m_StoreAudioGemsSpend;
					}
					else if (lStoreItem.Costs[0] is FacebookPackage)
					{
						UpgradeButtons(i, eUpgradeState.Facebook, lCanBuy);
					}
				}
				else
				{
					UpgradeButtons( i, eUpgradeState.Disable, lCanBuy );
				} 
			}
		}
	}

	void UpgradeButtons( int lUpgradeIndex, eUpgradeState lUpgradeState, bool lIsEnabled )
	{
		if( lUpgradeState == eUpgradeState.Disable )
		{
			UIPanel lPanel = GetPanel( "Skateboards" );

			Transform lUpgrade = lPanel.transform.FindChild( string.Format( "Upgrade{0}", lUpgradeIndex ) );
			lUpgrade.gameObject.SetActive( false );
		}
		else
		{
			UIPanel lPanel = GetPanel( "Skateboards" );
			Transform lUpgrade = lPanel.transform.FindChild( string.Format( "Upgrade{0}", lUpgradeIndex ) );
			lUpgrade.gameObject.SetActive( true );
			
			UpgradeButton( string.Format( "ManagedButton Upgrade{0} Buy", lUpgradeIndex ), lUpgradeState == eUpgradeState.Buy, lIsEnabled );
			UpgradeButton( string.Format( "ManagedButton Upgrade{0} Off", lUpgradeIndex ), lUpgradeState == eUpgradeState.Off, lIsEnabled );
			UpgradeButton( string.Format( "ManagedButton Upgrade{0} On", lUpgradeIndex ), lUpgradeState == eUpgradeState.On, lIsEnabled );
			UpgradeButton( string.Format( "ManagedButton Upgrade{0} Facebook", lUpgradeIndex ), lUpgradeState == eUpgradeState.Facebook, lIsEnabled );
            UpgradeButton( string.Format( "ManagedButton Upgrade{0} Collect", lUpgradeIndex ), lUpgradeState == eUpgradeState.Collect, lIsEnabled );
		}
	}

	void UpgradeButton( string lManagedName, bool lActive, bool lIsEnabled )
	{
		GetButton( lManagedName ).gameObject.SetActive( lActive );
		GetButton( lManagedName ).isEnabled = lIsEnabled;
	}

	void Skateboard_Twitch()
	{
		if( SingletonMonoBehaviour<HugoController>.Instance.IsAnimationPlaying( "BoardCycle" ) )
		{
			string lAnimName = m_SkateboardTwitchAnimations.Next();
			SingletonMonoBehaviour<HugoController>.Instance.PlayAnimation( lAnimName );
			SingletonMonoBehaviour<HugoController>.Instance.PlayAnimationQueued( "BoardCycle" );

			Invoke( "Skateboard_Twitch", SingletonMonoBehaviour<HugoController>.Instance.AnimationTime( lAnimName ) + Random.Range( 3f, 5f ) );
		}
		else
		{
			Invoke( "Skateboard_Twitch", Random.Range( 3f, 5f ) );
		}
	}
	
	public void Skateboard_EquipCallback()
	{
		SingletonMonoBehaviour<User>.Instance.SetSetting( string.Format( "Outfit_{0}_Skateboard", SingletonMonoBehaviour<CharacterManager>.Instance.CharacterName ), m_CurrentCItem.Name );
		
		m_CurrentEquipItem = m_CurrentCItem.ItemId;
		SkateboardDisplay( string.Format( "{0}_{1}", m_CurrentCategory, m_CurrentCItem.ItemId ) );
		
		if( SingletonMonoBehaviour<HugoController>.Instance.IsAnimationPlaying( "BoardCycle" ) )
		{
			SingletonMonoBehaviour<HugoController>.Instance.PlayAnimation( m_SkateboardSwitchAnimations.Next() );
			SingletonMonoBehaviour<HugoController>.Instance.PlayAnimationQueued( "BoardCycle" );
		}
		
		GetButton( "ManagedButton Character Selected" ).gameObject.SetActive( true );
		GetButton( "ManagedButton CharacterFreeTrial" ).gameObject.SetActive( false );
	}
	
	public void Skateboard_BuyCallback()
	{
		if( SingletonMonoBehaviour<StoreManager>.Instance.Purchase( m_CurrentCItem, Skateboard_BuyCallback ) == true )
		{
		    Purchase( m_CurrentCItem, false );
			GetButton( "ManagedButton CharacterBuy" ).gameObject.SetActive( false );
			SkateboardDisplay( string.Format( "{0}_{1}", m_CurrentCategory, m_CurrentCItem.ItemId ) ) ;
			Skateboard_EquipCallback();
			SingletonMonoBehaviour<HugoController>.Instance.PlayAnimation( "BoardSwitch03" );
			SingletonMonoBehaviour<HugoController>.Instance.PlayAnimationQueued( "BoardCycle" );
		}
	}
	
	public void Skateboard_UpgradeBuyCallback()
	{
		if( SingletonMonoBehaviour<User>.Instance.CheckPurchase( m_CurrentCItem.ItemId ) || m_CurrentCItem.Costs.Length == 0 )
		{
			int lUpgradeIndex = UpgradeIndex();
			StoreItem lStoreItem = SingletonMonoBehaviour<StoreManager>.Instance.FindItemName( m_CurrentCategory, string.Format( "{0}_Upgrade{1}", m_CurrentCItem.Name, lUpgradeIndex ) );
			if( lStoreItem != null )
			{
			    if( SingletonMonoBehaviour<StoreManager>.Instance.Purchase( lStoreItem, Skateboard_UpgradeBuyCallback ) == true )
			    {
				    Purchase( lStoreItem, true );
					Skateboard_UpgradeOnCallback();
				}
			}
		}
		else
		{
			SingletonUIPanel<Message>.Instance.DisplaySimpleMessage( SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation( LocalisationEnum.Error_Title.ToString() ), 
				                          string.Format( SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation( "Error_NoSkateboard" ), SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation( m_CurrentCItem.Name ) ), 
				                          null );
		}
	}
	
	public void Skateboard_UpgradeOnCallback()
	{
		int lUpgradeIndex = UpgradeIndex();

		UpgradeButtons( lUpgradeIndex, eUpgradeState.Off, true );
		SkateboardChangeSetting( lUpgradeIndex, true );

		DisplaySkateboardPower( lUpgradeIndex, false );
		ToggleDescription(lUpgradeIndex);
	}

	void DisplaySkateboardPower( int lUpgradeIndex, bool lPreview )
	{
		StoreItem lStoreItem = SingletonMonoBehaviour<StoreManager>.Instance.FindItemName( m_CurrentCategory, string.Format( "{0}_Upgrade{1}", m_CurrentCItem.Name, lUpgradeIndex ) );
		OutfitPowerManager.SkateboardPower lSkateboardPower = SingletonMonoBehaviour<OutfitPowerManager>.Instance.GetSkateboardPower( lStoreItem.Name );			

		string lPowerAnimName = string.Format( "Board{0}", lSkateboardPower.m_PowerType.ToString() );
		SingletonMonoBehaviour<HugoController>.Instance.PlayAnimation( lPowerAnimName );
		SingletonMonoBehaviour<HugoController>.Instance.PlayAnimationQueued( "BoardCycle" );
		

		EndTrailPreview();
		EndGrindPreview();
		switch( lSkateboardPower.m_PowerType )
		{
			case eSkateboardPower.ComboMultiplier :
			case eSkateboardPower.GrindRecharging :
				m_GrindRailPower.gameObject.SetActive( true );
				m_GrindRailPower.Play( string.Format( "{0}_BoardGrindrail", SingletonMonoBehaviour<CharacterManager>.Instance.CharacterName ) );
				this.InvokeFF( "GrindrailPreview", SingletonMonoBehaviour<HugoController>.Instance.AnimationTime( lPowerAnimName ) );
				break;
			case eSkateboardPower.Magnet :
				ParticleSystem lMagnetParticle = SingletonMonoBehaviour<PickupManager>.Instance.GetPickupLoopingEffect( "Pickup_Magnet" );
				SetParticleSystem( lMagnetParticle );
				break;
			case eSkateboardPower.Invincibility :
				ParticleSystem lInvincibilityParticle = SingletonMonoBehaviour<PickupManager>.Instance.GetPickupLoopingEffect( "Pickup_Invincibility" );
				SetParticleSystem( lInvincibilityParticle );
				break;
			case eSkateboardPower.TrailEffect :
				if( SingletonMonoBehaviour<HugoController>.Instance.TrailEmitter == null || SingletonMonoBehaviour<HugoController>.Instance.TrailEmitter.isPlaying == false )
				{
					if( lPreview )
					{
						this.InvokeFF( "SkateboardTrailPreview", SingletonMonoBehaviour<HugoController>.Instance.AnimationTime( lPowerAnimName ) );
					}
					SingletonMonoBehaviour<CharacterManager>.Instance.AttachSkateboardTrail( lSkateboardPower.m_Particles );
					SingletonMonoBehaviour<HugoController>.Instance.TrailEmitter.Play(); 
				}
				else
				{
					this.CancelInvokeFF( "SkateboardTrailPreview" );
				}
				break;
		}

		ActivateParticleSystem();
	}

	void EndTrailPreview()
	{
		if( this.CheckInvokeFF( "SkateboardTrailPreview" ) )
		{
			this.CancelInvokeFF( "SkateboardTrailPreview" );
			SkateboardTrailPreview();
		}
	}

	void EndGrindPreview()
	{
		if( this.CheckInvokeFF( "GrindrailPreview" ) )
		{
			GrindrailPreview();
			this.CancelInvokeFF( "GrindrailPreview" );
		}
	}

	public void SkateboardTrailPreview()
	{
		if( SingletonMonoBehaviour<HugoController>.Instance.TrailEmitter != null )
		{
			SingletonMonoBehaviour<HugoController>.Instance.TrailEmitter.Stop(); 
			SingletonMonoBehaviour<CharacterManager>.Instance.RemoveSkateboardTrail();
		}

	}

	public void GrindrailPreview()
	{
		m_GrindRailPower.gameObject.SetActive( false );
	}

	void SetParticleSystem( ParticleSystem particle )
	{
		if( m_activeParticleSystem != null )
		{
			CancelInvoke( "DisableParticleSystem" );
			m_activeParticleSystem.Stop();
		}
		
		m_activeParticleSystem = particle;
	}

	void ActivateParticleSystem()
	{
		if( m_activeParticleSystem != null )
		{
			m_activeParticleSystem.Play();
			Invoke( "DisableParticleSystem", 3 );
		}
	}

	void DisableParticleSystem()
	{
		if( m_activeParticleSystem != null )
		{
			m_activeParticleSystem.Stop();
			m_activeParticleSystem = null;
		}
	}

	ParticleSystem m_activeParticleSystem = null;

	
	public void Skateboard_UpgradeOffCallback()
	{
		int lUpgradeIndex = UpgradeIndex();
	
		UpgradeButtons( lUpgradeIndex, eUpgradeState.On, true );
		SkateboardChangeSetting( lUpgradeIndex , false );

		StoreItem lStoreItem = SingletonMonoBehaviour<StoreManager>.Instance.FindItemName( m_CurrentCategory, string.Format( "{0}_Upgrade{1}", m_CurrentCItem.Name, lUpgradeIndex ) );
		OutfitPowerManager.SkateboardPower lSkateboardPower = SingletonMonoBehaviour<OutfitPowerManager>.Instance.GetSkateboardPower( lStoreItem.Name );
		switch( lSkateboardPower.m_PowerType )
		{
			case eSkateboardPower.TrailEffect :
			{
				//reset character trail
				if( SingletonMonoBehaviour<HugoController>.Instance.TrailEmitter != null )
				{
					SingletonMonoBehaviour<HugoController>.Instance.TrailEmitter.Stop();
				}
				break;
				}
		}
	}

	void SkateboardChangeSetting( int lUpgradeIndex, bool lState )
	{		
		int lCurrentSetting = 0;
		SingletonMonoBehaviour<User>.Instance.GetSetting( string.Format( "Skateboard_Setting_{0}", m_CurrentCItem.Name ), out lCurrentSetting );
		
		if (lState)
		{
			lCurrentSetting |= (1 << lUpgradeIndex);
		}
		else
		{
			lCurrentSetting ^= (1 << lUpgradeIndex);
		}

		SingletonMonoBehaviour<User>.Instance.SetSetting( string.Format( "Skateboard_Setting_{0}", m_CurrentCItem.Name ), lCurrentSetting );
	}

	int UpgradeIndex()
	{
		string lNameDecorator = UIButton.current.name.Split(' ')[1];
		lNameDecorator = lNameDecorator.Replace( "Upgrade", string.Empty );
		return int.Parse( lNameDecorator );		
	}

	void Skateboard_CenterFinishCallback()
	{
		SingletonMonoBehaviour<HugoController>.Instance.PlayAnimation( m_SkateboardSwitchAnimations.Next() );
		SingletonMonoBehaviour<HugoController>.Instance.PlayAnimationQueued( "BoardCycle" );
		
		SingletonMonoBehaviour<CharacterManager>.Instance.ChangeSkateboard( m_CurrentCItem.Name );
		
		if( SingletonMonoBehaviour<HugoController>.Instance.TrailEmitter != null )
		{
			SingletonMonoBehaviour<HugoController>.Instance.TrailEmitter.Play();
		}
	}

	public void ShowDescription()
	{
		int lUpgradeIndex = UpgradeIndex();
		ToggleDescription(lUpgradeIndex);
		DisplaySkateboardPower( lUpgradeIndex, true );
	}

	public void ToggleDescription(int lUpgradeIndex)
	{
		for(var i = 0; i < 3; ++i)
		{
			UpdateButtonSprite( "ManagedButton Upgrade" + i + " Background", lUpgradeIndex == i? "yellow_box" : "grey_box");
		}

		UILabel lPowerLabel = GetLabel("ManagedLabel CharacterPower");
		StoreItem lStoreItem = SingletonMonoBehaviour<StoreManager>.Instance.FindItemName( m_CurrentCategory, string.Format( "{0}_Upgrade{1}", m_CurrentCItem.Name, lUpgradeIndex ) );
		OutfitPowerManager.SkateboardPower lSkateboardPower = SingletonMonoBehaviour<OutfitPowerManager>.Instance.GetSkateboardPower( lStoreItem.Name );
		if( lSkateboardPower != null )
		{
			switch( lSkateboardPower.m_PowerType )
			{
				case eSkateboardPower.None :
					lPowerLabel.enabled = false;
					break;
				case eSkateboardPower.TrailEffect :
					lPowerLabel.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation( string.Format( "{0}_TrailEffect", m_CurrentCItem.Name ) );
					lPowerLabel.enabled = true;
					GetLabel("ManagedLabel CharacterDescription").enabled = false;
					break;
				default :
					lPowerLabel.text = string.Format( SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation( "SkateboardPower_" + lSkateboardPower.m_PowerType.ToString() ), lSkateboardPower.m_Value.ToString() );
					lPowerLabel.enabled = true;
					GetLabel("ManagedLabel CharacterDescription").enabled = false;
					break;
			}
		}
		else
		{
			lPowerLabel.enabled = false;
		}
	}
	
	#endregion
	
	//
	//
	// APPLICATION
	//
	//
	void ChangeCharacter()
	{
		SingletonMonoBehaviour<CharacterManager>.Instance.InitCharacter( m_CurrentCharacter, true );
		
		SingletonMonoBehaviour<HugoController>.Instance.m_HugoTransform.position = m_CharacterSelectPosition[m_CurrentCharacter].position;
		SingletonMonoBehaviour<HugoController>.Instance.m_HugoTransform.rotation = m_CharacterSelectPosition[m_CurrentCharacter].rotation;
		
		if( SingletonMonoBehaviour<HugoController>.Instance.m_HugoAnimationTransform != null )
		{
			SingletonMonoBehaviour<HugoController>.Instance.m_HugoAnimationTransform.gameObject.SetActive( true );
			SingletonMonoBehaviour<HugoController>.Instance.PlayAnimationInstant( "Idle" );
		}

		SingletonMonoBehaviour<CharacterManager>.Instance.ResetShadow();
	}

	int GetUpgrade( StoreItem lItem )
	{
		if( lItem.Rewards == null || lItem.Rewards.Length == 0 )
		{
			return -1;
		}

		for( int i = 0; i < lItem.Rewards.Length; i++ )
		{
			SkateboardUpgrade lSkateboardUpgrade = lItem.Rewards[i] as SkateboardUpgrade;
			if( lSkateboardUpgrade != null )
			{
				return lSkateboardUpgrade.Level;
			}
		}

		return -1;
	}

	void Purchase( StoreItem lStoreItem, bool lUpgrade = false )
	{
		//analytics hook
		MetricsManager.LogGoogleEvent( "Purchase", m_CurrentCategory, lStoreItem.Name, lStoreItem.ItemId );

		SingletonMonoBehaviour<User>.Instance.Purchase( lStoreItem.ItemId );
		if( lUpgrade == false )
		{
			if( m_CurrentCategory == "Skateboard" )
			{
				SingletonMonoBehaviour<User>.Instance.SetSetting( "Outfit_Skateboard", lStoreItem.Name );
			}
			else
			{
				SingletonMonoBehaviour<User>.Instance.SetSetting( string.Format( "Outfit_{0}_{1}", SingletonMonoBehaviour<CharacterManager>.Instance.CharacterName, m_CurrentCategory ), lStoreItem.Name );
			}
			m_ThumbnailTransform.FindChild("Sprite Owned").gameObject.SetActive( true );
			m_ThumbnailTransform.FindChild("Label Discount").gameObject.SetActive( false );
			m_ThumbnailTransform.FindChild("Sprite DailyEvent").gameObject.SetActive( false );
		}

		SingletonMonoBehaviour<AwardManager>.Instance.OnOutfitPurchased();
		//CheckOutfitAchievements
		int lNumPurchased = SingletonMonoBehaviour<CharacterManager>.Instance.FindFullOwnedOutfits((eAvatar)SingletonMonoBehaviour<CharacterManager>.Instance.CharacterIndex, 2, true).Length;
		if (SingletonMonoBehaviour<CharacterManager>.Instance.CharacterIndex == (int)eAvatar.Hugo) //if is Hugo 
		{
			if (lNumPurchased == 1) //if First Outfit was Buyed
				SingletonMonoBehaviour<FFAchievementManager>.Instance.CompleteChallenge("FancyPants");
			SingletonMonoBehaviour<FFAchievementManager>.Instance.CompleteChallenge("FlashHugo", lNumPurchased);
		}

		if (SingletonMonoBehaviour<CharacterManager>.Instance.CharacterIndex == (int)eAvatar.Ronaldo) //if is Ronaldo 
		{
			if (lNumPurchased == 1) //if First Outfit was Buyed
				SingletonMonoBehaviour<FFAchievementManager>.Instance.CompleteChallenge("SuitedAndBooted");
			SingletonMonoBehaviour<FFAchievementManager>.Instance.CompleteChallenge("DressedToImpress", lNumPurchased);
		}
	}

	void SaveCharacter()
	{
		SingletonMonoBehaviour<User>.Instance.SetSetting( "Outfit_Character", m_CurrentCharacter );
		m_SelectedCharacter = m_CurrentCharacter;
	}

	#region BUTTON_SPRITE_MANAGER

	public void UpdateButtonSprite( string lButtonName, string lSpriteName )
	{
		UIButton lButton = GetButton( lButtonName );
		if( lButton != null )
		{
			lButton.hoverSprite = lSpriteName;
			lButton.disabledSprite = lSpriteName;
			lButton.normalSprite = lSpriteName;
			lButton.pressedSprite = lSpriteName;
		}
	}

	void ResetMainButtons()
	{
		ResetMainButton( "ManagedButton CharacterSelect" );
		ResetMainButton( "ManagedButton CharacterFreeTrial" );
		ResetMainButton( "ManagedButton CharacterBuy" );
		ResetMainButton( "ManagedButton Character Selected" );
		ResetMainButton( "ManagedButton CharacterToken" );
		ResetMainButton( "ManagedButton CharacterLocked" );
		ResetMainButton( "ManagedButton CharacterCollect" );
		GetLabel( "ManagedLabel CharacterPower" ).enabled = false;
		GetLabel( "ManagedLabel CharacterDescription" ).enabled = false;
		GetLabel( "ManagedLabel CharacterTitle" ).enabled = false;
		GetLabel( "ManagedLabel CharacterTitle2" ).enabled = false;
	}

	void ResetMainButton( string lName )
	{
		UIButton lButton = GetButton( lName );
		lButton.gameObject.SetActive( false );
		lButton.onClick = null;
	}

	#endregion

	public void ClearUpAssets()
	{
		if( ! this.CheckInvokeFF( "ClearUpInvoke" ) )
		{
			this.InvokeFrameFF( "ClearUpInvoke", 1 );
		}
	}

	public void ClearUpInvoke()
	{
		Resources.UnloadUnusedAssets();
	}

	private delegate void ExitCallback();
	private delegate void OutfitItemDisplayCallback( string lName );
}
