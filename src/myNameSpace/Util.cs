// Named only in `using` lines (BattlesMainMenuHandler.cs, Clock.cs): the namespaces must exist.
namespace myNameSpace.Util.Speaker { }
