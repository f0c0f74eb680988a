// The game's own namespaces that a `using` names but that hold nothing of what is left of the game.
// (`using Enum;` is not among them: a namespace Enum would hide System.Enum, so that `using` was taken out.)
namespace Athena.Commands { }
namespace Athena.Logging { }
namespace BattleSDK { }
namespace Callback { }
namespace Creator2D { }
namespace Cyrivan.Maths { }
namespace Cyrivan.Utilitys { }
namespace DailyRewardManager { }
namespace enums { }
namespace GameCore { }
namespace GameDataEditor { }
namespace GameSDK.NetworkData { }
namespace GameSDK.ResData { }
namespace Localize { }
namespace Obrivel.Security { }
namespace Obrivel.UI { }
namespace ObrivelExtensions { }
namespace Store { }
namespace Stores { }
namespace TempServerAMF { }
namespace Typeinfo { }
namespace UGui.Framework { }          // `using Framework;` is written inside namespace UGui
namespace UGui.Showcase { }
namespace UI { }
namespace UtilManager { }
namespace ZalviMex.Audio { }
namespace ZalviMex.Common { }
namespace ZalviMex.Define { }
namespace ZalviMex.PlayerModule { }
namespace ZalviMex.Resource { }
namespace ZalviMex.StaticData_ { }
namespace ZalviMex.UI { }
