// Stand-in for the SelnoRel client's bulletins: messages the server holds for the game, such as a push sale.
using System.Collections.Generic;

namespace SelnoRelClient.Bulletin.Core
{
	/// <summary>A bulletin: its identifier and when it runs (epoch milliseconds), repeated every TimeWindow.</summary>
	public class Bulletin : SelnoRelObject
	{
		public string Identifier { get; set; }
		public long StartTimestamp { get; set; }
		public long EndTimestamp { get; set; }
		public long TimeWindow { get; set; }

		public override Dictionary<string, object> ToDictionary()
		{
			Dictionary<string, object> lData = base.ToDictionary();
			lData["Identifier"] = Identifier;
			lData["StartTimestamp"] = StartTimestamp;
			lData["EndTimestamp"] = EndTimestamp;
			lData["TimeWindow"] = TimeWindow;
			return lData;
		}
	}

	/// <summary>Asks the server for the bulletins it holds for the game.</summary>
	public class GetBulletins : SelnoRelRequest
	{
		internal override SelnoRelObject CreateResponse() { return new GetBulletinsResponse(); }
	}

	public class GetBulletinsResponse : SelnoRelObject
	{
		public Bulletin[] Bulletins = new Bulletin[0];

		public override void Deserialise(Dictionary<string, object> data)
		{
			List<Bulletin> lBulletins = new List<Bulletin>();
			object lList;
			if (data != null && data.TryGetValue("Bulletins", out lList) && lList is List<object>)
				foreach (object b in (List<object>)lList)
				{
					Bulletin lBulletin = SelnoRelClientTools.ConvertObject(b as Dictionary<string, object>) as Bulletin;
					if (lBulletin != null) lBulletins.Add(lBulletin);
				}
			Bulletins = lBulletins.ToArray();
		}
	}
}

namespace SelnoRelClient.HugoTrollRace2.GameBulletins
{
	/// <summary>A sale pushed from the server.</summary>
	public class PushSalesBulletin : SelnoRelClient.Bulletin.Core.Bulletin { }
}

namespace SelnoRelClient.HugoTrollRace2.DailyEventBulletins
{
	/// <summary>A day's event pushed from the server; "EventType" names its kind.</summary>
	public class DailyEventBulletin : SelnoRelClient.Bulletin.Core.Bulletin
	{
		public enum eType
		{
			character,
			MysteryBoxBonus
		}

		public eType type { get; set; }

		/// <summary>The store items the event features ("Items"), and those it lends for free ("TrialItems").</summary>
		public int[] Items { get; set; }
		public int[] TrialItems { get; set; }

		public override void Deserialise(Dictionary<string, object> data)
		{
			base.Deserialise(data);
			object lType;
			type = data.TryGetValue("EventType", out lType) && lType != null ? (eType)System.Enum.Parse(typeof(eType), lType.ToString()) : eType.character;
			Items = Ids(data, "Items");
			TrialItems = Ids(data, "TrialItems");
		}

		static int[] Ids(Dictionary<string, object> data, string key)
		{
			object lList;
			return data.TryGetValue(key, out lList) && lList is List<object> ? ((List<object>)lList).ConvertAll(System.Convert.ToInt32).ToArray() : new int[0];
		}

		public override Dictionary<string, object> ToDictionary()
		{
			Dictionary<string, object> lData = base.ToDictionary();
			lData["EventType"] = type.ToString();
			return lData;
		}
	}

	/// <summary>A day's event that puts one character (by index) forward.</summary>
	public class DailyEventCharacterBonus : DailyEventBulletin
	{
		public int character { get; set; }

		public override void Deserialise(Dictionary<string, object> data)
		{
			base.Deserialise(data);
			character = (int)Long(data, "Character");
		}
	}
}
