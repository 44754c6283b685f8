/*
 * Watches this ball's collisions. When an object tagged agentTag touches it, the owning agent gets
 * the win reward and is then reset. Awake caches the ball's rigidbody.
 */
using UnityEngine;

public class DodgeBallControllerL1 : MonoBehaviour {

    public PlayerScriptL1 owningAgent;

    public Rigidbody ballRb;

    public string agentTag;

    void Awake () {
        ballRb = GetComponent<Rigidbody> ();
    }

    void OnCollisionEnter (Collision col) {
        if (col.gameObject.CompareTag (agentTag)) { //the agent reached its ball, reward and reset
            owningAgent.wonMatch ();
            owningAgent.AgentReset ();
        }
    }
}
