using UnityEngine;

public class BaseStateMachine : MonoBehaviour
{
    private BaseState currentState;

    // Start is called before the first frame update
    void Start()
    {
        // A null initial state is allowed; frame calls are skipped until a state is set.
        currentState = GetInitialState();
        currentState?.Enter();
    }

    // Update is called once per frame
    void Update()
    {
        currentState?.UpdateLogic();
    }

    private void LateUpdate()
    {
        currentState?.LateUpdateLogic();
    }

    /// <summary>
    /// The old state, if there is one, exits before the new one enters.
    /// </summary>
    public void ChangeState(BaseState newState)
    {
        currentState?.Exit();

        currentState = newState;
        currentState.Enter();
    }

    protected virtual BaseState GetInitialState()
    {
        return null;
    }
}
