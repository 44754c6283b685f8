/*
 * Trains an agent to reach its own ball in a smaller area, moving without turning. Each action
 * first scores how the distance to the ball changed, then pushes the agent. Start caches
 * rigidbodies, registers with DodgeBallAcademyL1small and seeds the distance baseline that
 * rewardTimeStep reads and updates. Reaching the ball is reported from the ball's controller
 * through wonMatch and AgentReset.
 */
using UnityEngine;
using MLAgents;

public class PlayerScriptL1small : Agent {

    private DodgeBallAcademyL1small m_MyAcademy;

    public Rigidbody m_AgentRb;

    public GameObject teamBall;

    private float timeStep;

    private Rigidbody teamBallRb;

    private RayPerception rayPer;

    public enum Team {
        Red,
        Blue
    }

    private Vector3 previousPosition;
    /// <summary>
    /// Distance to the team ball at the last reward check; rewardTimeStep compares against it to
    /// tell approach from retreat.
    /// </summary>
    private float previousDistanceAway;
    private int nRayCasts;
    private float[] rayAngles;
    private string[] detectableObjects = new string[] { "ball", "oppBall", "wall", "blueAgent"};

    /// <summary>
    /// Action codes shared by MoveAgent and Heuristic; changing a value changes the meaning of the
    /// trained model's outputs.
    /// </summary>
    private const int k_NoAction = 0;
    private const int k_Up = 1;
    private const int k_Down = 2;
    private const int k_Left = 3;
    private const int k_Right = 4;

    void Start () {
        Monitor.SetActive (true);
        timeStep = 0;
        nRayCasts = 36;
        rayAngles = new float[nRayCasts];

        for (int a = 0; a < nRayCasts; a++) {
            rayAngles[a] = 10f * a;
        }

        //find required components inside agent
        rayPer = GetComponent<RayPerception> ();
        m_AgentRb = GetComponent<Rigidbody> ();

        //needed to track down academy
        m_MyAcademy = FindObjectOfType<DodgeBallAcademyL1small> ();

        // The academy keeps one reference, so with several such agents the last one to start is
        // stored.
        m_MyAcademy.trainScript = this;

        teamBallRb = teamBall.GetComponent<Rigidbody> ();

        // Seeds the baseline so the first reward check is measured against the starting distance.
        previousPosition = m_AgentRb.transform.position;
        previousDistanceAway = Vector3.Distance (teamBallRb.transform.position, previousPosition);
    }

    public override void AgentReset () {
        timeStep = 0;
        m_AgentRb.velocity = Vector3.zero;
        m_AgentRb.angularVelocity = Vector3.zero;
        // Integer Random.Range excludes the upper bound, so x and z are whole numbers from -2 to
        // 1, and y stays at 0.5.
        transform.position = new Vector3 (Random.Range (-2, 2),
            0.5f, Random.Range (-2, 2));
        teamBallRb.velocity = Vector3.zero;
        teamBallRb.angularVelocity = Vector3.zero;
        teamBall.transform.position =
            new Vector3 (Random.Range (-2, 2),
            0.5f, Random.Range (-2, 2));

        // Re-seeds the baseline after teleporting; otherwise the first step would be scored
        // against the positions before the reset.
        previousPosition = m_AgentRb.transform.position;
        previousDistanceAway = Vector3.Distance (teamBallRb.transform.position, previousPosition);
    }

    /// <summary>
    /// Adds 13 floats in a fixed order: agent position 3, rotation quaternion 4, agent x/z velocity
    /// 2, ball position 3, and the agent-to-ball distance 1.
    /// </summary>
    public override void CollectObservations () {
        AddVectorObs (m_AgentRb.transform.position);
        AddVectorObs (m_AgentRb.transform.rotation);

        AddVectorObs (m_AgentRb.velocity.x);
        AddVectorObs (m_AgentRb.velocity.z);

        AddVectorObs (teamBallRb.position);

        AddVectorObs (Vector3.Distance (teamBallRb.position, m_AgentRb.transform.position));
    }//end collect observations

    /// <summary>
    /// The net reward per call is +0.01 when closer (0.02 - 0.01), -0.03 when farther, and -0.01
    /// when the distance is unchanged.
    /// </summary>
    public void rewardTimeStep () {
        float distOfAgentToBall = Vector3.Distance (m_AgentRb.position, teamBallRb.position); //get distance between
        if (distOfAgentToBall < previousDistanceAway) { //we're getting close!
            AddReward (0.02f);
        } else if (distOfAgentToBall > previousDistanceAway) { //going the wrong way
            AddReward (-0.02f);
        }
        AddReward (-0.01f);

        previousPosition = m_AgentRb.position; //reset for next time
        previousDistanceAway = distOfAgentToBall;
    }//end reward function

    float min (float a, float b) {

        if (a < b) {
            return a;
        }

        return b;
    }

    public void lostMatch () {
        AddReward (-5.0f);
        Done ();
    }

    public void wonMatch () {
        AddReward (5.0f);
        Done ();
    }

    /// <summary>
    /// Scoring happens before this action's force is applied, so each call rewards the movement
    /// made since the last call.
    /// </summary>
    public void MoveAgent (float[] act) {

        //apply stalling reward
        rewardTimeStep ();

        // The action is floored to an int. Values outside 0 to 4 match no case and leave dirToGo
        // zero.
        int action = Mathf.FloorToInt (act[0]);

        Vector3 dirToGo = Vector3.zero;

        // k_Up pushes along -forward and k_Down along +forward; k_Right pushes along -right and
        // k_Left along +right.
        switch (action) {
            case k_Right:
                dirToGo = transform.right * -0.75f;
                break;
            case k_Left:
                dirToGo = transform.right * 0.75f;
                break;
            case k_Up:
                dirToGo = transform.forward * -1f;
                break;
            case k_Down:
                dirToGo = transform.forward * 1f;
                break;
            case k_NoAction:
                break;
        }//end switch
        // VelocityChange ignores mass: moving forward or back adds 3 units/s, and moving sideways
        // adds 2.25 (0.75 * 3).
        m_AgentRb.AddForce (dirToGo * 3f,
            ForceMode.VelocityChange);

        timeStep++; //update actions taken

        //tell console what's happening
        Monitor.Log ("Time Step", timeStep.ToString ());
        Monitor.Log ("Step Reward", GetReward ().ToString ());
        Monitor.Log ("Cumulative Reward", GetCumulativeReward ().ToString ());

    }//end move agent

    public override void AgentAction (float[] vectorAction, string textAction) {
        MoveAgent (vectorAction);
    }

    //Move Agent with key presses
    public override float[] Heuristic () {

        // Keys are checked in the order D, W, A, S, and the first held key wins. With no key held,
        // it returns k_NoAction.
        if (Input.GetKey (KeyCode.D)) {
            return new float[] { k_Right };
        }
        if (Input.GetKey (KeyCode.W)) {
            return new float[] { k_Up };
        }
        if (Input.GetKey (KeyCode.A)) {
            return new float[] { k_Left };
        }
        if (Input.GetKey (KeyCode.S)) {
            return new float[] { k_Down };
        }

        return new float[] { k_NoAction };
    }

}
