// The SelnoRel client's namespaces that UICharacter imports and uses nothing from.
namespace SelnoRelClient.Ad.Core { }
namespace SelnoRelClient.Ad.Properties { }
namespace SelnoRelClient.Core { }
namespace SelnoRelClient.Core.User { }
namespace SelnoRelClient.HugoTrollRace2.Core { }
namespace SelnoRelClient.HugoTrollRace2.Properties { }
namespace SelnoRelClient.HugoTrollRace2.Properties.Monster { }
namespace SelnoRelClient.MyAnalytics.Core { }
namespace SelnoRelClient.Properties { }
namespace SelnoRelClient.Schedule.Core { }
namespace SelnoRelClient.Facebook.SignIn { }
