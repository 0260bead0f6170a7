/*
 * Hooks the mod into the game's module lifecycle. Patches are applied when the module loads, and
 * before the first main screen becomes root the font settings are loaded and two messages are
 * shown.
 */
using FarsiSupport.Bannerlord;
using TaleWorlds.MountAndBlade;

namespace FarsiSupport
{
    public class SubModule : MBSubModuleBase
    {
        public static bool ActivationMessageShown {get; private set;} = false;
        
        protected override void OnSubModuleLoad()
        {
            base.OnSubModuleLoad();
            FarsiSupportRun.Init();

        }

        protected override void OnSubModuleUnloaded()
        {
            base.OnSubModuleUnloaded();

        }

        protected override void OnBeforeInitialModuleScreenSetAsRoot()
        {
            base.OnBeforeInitialModuleScreenSetAsRoot();
            
            ASettings.OnLoadsetting();

            // The static flag limits the activation message to once per process, while the message
            // after it repeats on every call.
            if(!ActivationMessageShown)
            {
                ArMBUtil.ShowLocalizedMessage("پشتیبانی فارسی فعال است", ArMBUtil.Green);
                ActivationMessageShown = true;
            }

            ArMBUtil.ShowLocalizedMessage("Farsisupport در NexusMods: taldevia.68", ArMBUtil.Orange);

        }

    }
}
