using UnityEngine;

/// <summary>
/// Sits on the agent. Touching anything tagged opposingTeamTag ends the episode as a win.
/// </summary>
public class DodgeBallControllerL3 : MonoBehaviour {

    public PlayerScriptL3 owningAgent;

    public string opposingTeamTag;

    void Awake () {
    }

    void OnCollisionEnter (Collision col) {
        if (col.gameObject.CompareTag (opposingTeamTag)) { //if we hit the opposing team, reset and reward
            // The reset runs before the +5 win reward and Done, so the episode is restarted and
            // then closed.
            owningAgent.AgentReset ();
            owningAgent.wonMatch ();
        }
    }
}
