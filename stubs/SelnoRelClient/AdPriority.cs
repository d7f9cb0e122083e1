// Stand-in for the SelnoRel client's ad priority request: the server's list of ad sectors, each with its ad
// networks in the order to try, plus flags ("AD_COOLDOWN=60,...") and the list's version.
using System.Collections.Generic;

namespace SelnoRelClient.AdPriority
{
	public class AdPriority
	{
		/// <summary>Asks for the list of a platform; DataVersion is the version the game holds.</summary>
		public class GetAdPriority : SelnoRelRequest
		{
			public string Platform;
			public int DataVersion;

			public GetAdPriority(string platform) { Platform = platform; }

			internal override SelnoRelObject CreateResponse() { return new GetAdPriorityResponse(); }
		}

		public class Sector
		{
			public string Name;
			public string[] _providers;
		}

		/// <summary>{"DataVersion": 3, "AdFlags": "...", "Sectors": [{"Name": "SaveMe", "Providers": ["UnityAds"]}]}; missing fields are empty.</summary>
		public class GetAdPriorityResponse : SelnoRelObject
		{
			public int DataVersion;
			public string AdFlags = "";
			public Sector[] Sectors = new Sector[0];

			public override void Deserialise(Dictionary<string, object> data)
			{
				data = data ?? new Dictionary<string, object>();
				object lValue;
				DataVersion = (int)Long(data, "DataVersion");
				AdFlags = data.TryGetValue("AdFlags", out lValue) && lValue is string ? (string)lValue : "";
				List<Sector> lSectors = new List<Sector>();
				if (data.TryGetValue("Sectors", out lValue) && lValue is List<object>)
					foreach (object s in (List<object>)lValue)
					{
						Dictionary<string, object> lSector = s as Dictionary<string, object>;
						if (lSector == null) continue;
						object lName, lProviders;
						List<string> lNames = new List<string>();
						if (lSector.TryGetValue("Providers", out lProviders) && lProviders is List<object>)
							foreach (object p in (List<object>)lProviders) lNames.Add(p as string);
						lSectors.Add(new Sector { Name = lSector.TryGetValue("Name", out lName) ? lName as string ?? "" : "", _providers = lNames.ToArray() });
					}
				Sectors = lSectors.ToArray();
			}

			public override Dictionary<string, object> ToDictionary()
			{
				Dictionary<string, object> lData = base.ToDictionary();
				List<object> lSectors = new List<object>();
				foreach (Sector s in Sectors)
					lSectors.Add(new Dictionary<string, object> { { "Name", s.Name }, { "Providers", s._providers } });
				lData["DataVersion"] = DataVersion;
				lData["AdFlags"] = AdFlags;
				lData["Sectors"] = lSectors;
				return lData;
			}
		}
	}
}

namespace SelnoRelClient.MiniJSON
{
	/// <summary>The client's own copy of MiniJSON, handed on to System.Text.Json as the plugin's is.</summary>
	public static class Json
	{
		public static object Deserialize(string json) { return json == null ? null : JsonTree.Parse(json); }
		public static string Serialize(object obj) { return JsonTree.Write(obj); }
	}
}
