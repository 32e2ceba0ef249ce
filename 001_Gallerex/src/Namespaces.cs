// Namespaces of the publisher SDK that the game imports but takes no type from.
namespace Gallerex.Sdk.Extensions { internal class SdkExtensionsMarker { } }
namespace Gallerex.GeneralUtil { internal class GeneralUtilMarker { } }
namespace Gallerex.Sdk.Menu { internal class SdkMenuMarker { } }
namespace Gallerex.Sdk.Manager.Data { internal class SdkManagerDataMarker { } }
namespace Gallerex.Coffee.UI { internal class CoffeeUIMarker { } }
namespace Gallerex.Coconut.Common { internal class CoconutCommonMarker { } }
