// Stand-in for third-party and in-house namespaces the game only imports: one marker type each, so the usings resolve.
namespace MiniJSON { internal class MiniJSONNamespaceMarker { } }
namespace SimpleJson { internal class SimpleJsonNamespaceMarker { } }
namespace UniRx { internal class UniRxNamespaceMarker { } }
namespace DarkTonic.MasterAudio { internal class MasterAudioNamespaceMarker { } }
namespace Opencoding.Console { internal class OpencodingConsoleNamespaceMarker { } }
namespace Opencoding.CommandHandlerSystem { internal class OpencodingCommandHandlerSystemNamespaceMarker { } }
namespace Opencoding.Shared { internal class OpencodingSharedNamespaceMarker { } }
namespace SPTween { internal class SPTweenNamespaceMarker { } }
namespace SPR { internal class SPRNamespaceMarker { } }
namespace ValraLix { internal class ValraLixNamespaceMarker { } }
namespace ConstParameter { internal class ConstParameterNamespaceMarker { } }
namespace MESSAGE_LIST { internal class MESSAGE_LISTNamespaceMarker { } }
namespace Starfish.ReceiveServerData { internal class StarfishReceiveServerDataNamespaceMarker { } }
