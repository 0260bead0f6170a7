// Stand-in for the Bannerlord game's module base class. The game (here the example) creates each
// module's SubModuleClassType and calls these hooks on it.
namespace TaleWorlds.MountAndBlade
{
    public abstract class MBSubModuleBase
    {
        protected virtual void OnSubModuleLoad() { }

        protected virtual void OnSubModuleUnloaded() { }

        protected virtual void OnBeforeInitialModuleScreenSetAsRoot() { }
    }
}
