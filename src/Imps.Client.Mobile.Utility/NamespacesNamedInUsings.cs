// Namespaces under Imps.Client.Mobile.Utility that first-commit files name in a using line but take no type from:
// each is declared empty here so that those using lines compile. No type lives in them.
// Code inside Imps.Client.Mobile.Utility must therefore not use the simple names Mobile, Status, Entity ... for
// anything else (write Imps.Client.Mobile.X in full).

namespace Imps.Client.Mobile.Utility.Behaviors.Custom
{
}

namespace Imps.Client.Mobile.Utility.BusinessTools.ContactManagement
{
}

namespace Imps.Client.Mobile.Utility.BusinessTools.PersonalInfoManagement
{
}

namespace Imps.Client.Mobile.Utility.CodeDefine
{
}

namespace Imps.Client.Mobile.Utility.MessageStruct.RecvMessageStruct
{
}

namespace Imps.Client.Mobile.Utility.CodecUtility
{
}

namespace Imps.Client.Mobile.Utility.Entity
{
}

namespace Imps.Client.Mobile.Utility.ImageResource
{
}

namespace Imps.Client.Mobile.Utility.GraphicManager
{
}

namespace Imps.Client.Mobile.Utility.LogManager
{
}

namespace Imps.Client.Mobile.Utility.UniversalChinessCodeUtil
{
}

namespace Imps.Client.Mobile.Utility.Mobile
{
}

namespace Imps.Client.Mobile.Utility.Protocol2005
{
}

namespace Imps.Client.Mobile.Utility.Status
{
}

namespace Imps.Client.Mobile.Utility.ToolExtension
{
}

namespace Imps.Client.Mobile.Utility.UIUtility
{
}
