// Namespaces that first-commit files name in a using line but take nothing from. Declaring them (empty)
// lets those using lines compile; no type is put in them.

namespace Imps.Client.Mobile.Controls.ComboxEx
{
}

namespace Imps.Client.Mobile.Controls.MyControl
{
}

namespace Imps.Client.Mobile.Controls.CollectionView
{
}

namespace Imps.Client.Mobile.CustomControls
{
}

namespace Imps.Client.Mobile.CommonFormControl
{
}

namespace Imps.Client.Mobile.Sp.Framework.CustomExControls
{
}

namespace Imps.Client.Mobile.Sp.Framework.Net
{
}

namespace Imps.Client.Mobile.Sp.ScrollingForm
{
}

namespace Imps.Client.Mobile.Sp.CommonControls
{
}

namespace Imps.Client.Mobile.FormUtility
{
}

namespace Imps.Client.Mobile.UI_SpcCommon.MobileForm
{
}

namespace Fetion.Lib.Smartphone.SmartphoneControl
{
}

namespace Imps.Client.Mobile.Sp.Refactoring.ControlRefactor.SipcControlRefactor
{
}

namespace Imps.Client.Mobile.Sp.FSPMessageService
{
}

namespace Imps.Client.Mobile.Sp.HeartBeatService
{
}

namespace Imps.Client.Mobile.Sp.Settings
{
}

namespace Imps.Client.Mobile.Sp.Workflows
{
}

namespace ImpsInterface
{
}

namespace Imps.Client.Mobile.AppLogic.Setting
{
}

namespace Imps.Client.Mobile.AppLogic.PersonalInfo
{
}

namespace Imps.Client.Mobile.LoginService.IMPSApplication
{
}

namespace Imps.Client.Mobile.Sp.Configuration
{
}

namespace Imps.Client.Mobile.Sp.Smi
{
}
