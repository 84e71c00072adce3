/// <summary>
/// Base of every FSM state. States are shared singletons, so each hook gets the owner it works on.
/// </summary>
public abstract class StateBase
{
    public virtual void OnEnter(GObject rOwner) {}
    public virtual void OnUpdate(GObject rOwner) {}
    public virtual void OnExit(GObject rOwner) {}
    public virtual void OnMsg(GObject rOwner) {}
}
