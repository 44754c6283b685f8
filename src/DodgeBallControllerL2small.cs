using UnityEngine;

/// <summary>
/// Sits on a ball. It rewards the owning agent for touching it and penalises the opposing agent
/// when it is hit.
/// </summary>
public class DodgeBallControllerL2small : MonoBehaviour {

    public PlayerScriptL2small owningAgent;

    public PlayerScriptL2small opposingAgent;

    public Rigidbody ballRb;

    public string agentTag;

    public string opposingAgentTag;

    void Awake () {
        ballRb = GetComponent<Rigidbody> ();
    }

    void OnCollisionEnter (Collision col) {
        // The owner check comes first and returns, so a collision is never scored both ways.
        if (col.gameObject.CompareTag (agentTag)) { //the owning agent reached its ball, reset and reward
            // The reset runs before the +5 reward and Done.
            owningAgent.AgentReset ();
            owningAgent.wonMatch ();
            return;
        }
        if (col.gameObject.CompareTag (opposingAgentTag)) { //the opposing agent was hit, penalize and reset
            // The -5 penalty and Done come before the opponent's reset.
            opposingAgent.lostMatch ();
            opposingAgent.AgentReset ();
        }
    }
}
