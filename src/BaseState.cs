/// <summary>
/// Holds a state's name and its owning machine, and gives empty enter, update, late-update and exit
/// hooks for subclasses to override.
/// </summary>
public class BaseState
{
    public string name;
    protected BaseStateMachine stateMachine;

    public BaseState(string name, BaseStateMachine stateMachine)
    {
        this.name = name;
        this.stateMachine = stateMachine;
    }

    public virtual void Enter() {}

    public virtual void UpdateLogic() {}
    
    public virtual void LateUpdateLogic() {}

    public virtual void Exit() {}
}
