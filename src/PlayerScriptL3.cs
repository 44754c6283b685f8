using UnityEngine;
using MLAgents;

/// <summary>
/// Agent that senses the arena with rays and earns shaped reward for closing on its own ball.
/// </summary>
public class PlayerScriptL3 : Agent {

	private DodgeBallAcademyL3 m_MyAcademy;

    public Rigidbody m_AgentRb;

    public GameObject teamBall;

    private Rigidbody teamBallRb;

    public GameObject opposingBall;

    private Rigidbody opposingBallRb;

    private RayPerception rayPer;

    public enum Team {
        Red,
        Blue
    }

    private float timeStep = 0;
    private Vector3 previousPosition;
    private float previousDistanceAway;
    /// <summary>
    /// 36 rays at 10 degree steps give a full circle: 0, 10, ..., 350.
    /// </summary>
    private int nRayCasts = 36;
    private float[] rayAngles;
    /// <summary>
    /// These tags must match scene tags. Order sets the layout of each ray's observation.
    /// </summary>
    private string[] detectableObjects = new string[] { "ball", "oppBall", "wall", "blueAgent"};
    void Start () {
        Monitor.SetActive(true);
        timeStep = 0;
        rayAngles = new float[nRayCasts];

        for (int a = 0; a < nRayCasts; a++) {
            rayAngles[a] = 10f*a;
        }

        //find required components inside agent
        rayPer = GetComponent<RayPerception>();
        m_AgentRb = GetComponent<Rigidbody>();

        //needed to track down academy and motion effectors
        m_MyAcademy = FindObjectOfType<DodgeBallAcademyL3>();

        // Only one agent is held by the academy. If several agents start, the last Start call
        // wins.
        m_MyAcademy.trainScript = this;

        teamBallRb = teamBall.GetComponent<Rigidbody>();

        opposingBallRb = opposingBall.GetComponent<Rigidbody>();

        m_AgentRb = GetComponent<Rigidbody>();

        previousPosition = m_AgentRb.transform.position;
        // Seeds the distance baseline so the first shaping step compares against a real distance,
        // not 0.
        previousDistanceAway = Vector3.Distance (teamBallRb.transform.position, previousPosition);
    }

    public override void AgentReset () {

          timeStep = 0;
          m_AgentRb.velocity = Vector3.zero;
          m_AgentRb.angularVelocity = Vector3.zero;
          // Integer Random.Range leaves out the max, so x and z land on whole numbers from -10 to
          // 9.
          transform.position = new Vector3(Random.Range(-10, 10),
              0.5f, Random.Range(-10, 10));
          teamBallRb.velocity = Vector3.zero;
          teamBallRb.angularVelocity = Vector3.zero;
          teamBall.transform.position =
              new Vector3(Random.Range(-10, 10),
              0.5f, Random.Range(-10, 10));
          // The agent faces its ball where the ball now stands.
          transform.LookAt (teamBallRb.transform);

          opposingBallRb.angularVelocity = Vector3.zero;
          opposingBallRb.velocity = Vector3.zero;
          opposingBall.transform.position =
              new Vector3(Random.Range(-10, 10),
              0.5f, Random.Range(-10, 10));

          // The baseline is rebuilt after teleporting so the jump is not rewarded or penalised as
          // movement.
          previousPosition = m_AgentRb.transform.position;
          previousDistanceAway = Vector3.Distance (teamBallRb.transform.position, previousPosition);

    }

	public override void CollectObservations () {

        float rayDistance = 2000f;
        // Ray observations feed the policy, and their length follows rayAngles and
        // detectableObjects. Changing either changes the model's input size.
        AddVectorObs (rayPer.Perceive (rayDistance, rayAngles, detectableObjects, 0f, 0f));

    }//end collect observations

    //reward function: penalize independently (maybe with movement?), (advanced) penalize for opposing team getting closer to agent, reward for hitting other team
    public void rewardTimeStep () {
        // Net per call: closer gives +0.01, farther gives -0.03, and an unchanged distance gives
        // -0.01 for idling.
        float distOfAgentToBall = Vector3.Distance(m_AgentRb.position, teamBallRb.position); //get distance between
        if (distOfAgentToBall < previousDistanceAway) { //we're getting close!
            AddReward (0.02f);
        } else if (distOfAgentToBall > previousDistanceAway) { //going the wrong way
            AddReward (-0.02f);
        }
        // This flat penalty makes standing still cost reward.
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

    public void MoveAgent (float[] act) {

        //apply stalling reward
        rewardTimeStep ();

        Vector3 dirToGo = Vector3.zero;
        Vector3 rotateDir = Vector3.zero;

        // Floors a continuous action to an index, so 1.9 acts as 1. Values outside 1 to 6 do
        // nothing.
        int action = Mathf.FloorToInt (act[0]);

        switch (action) {
            case 1:
                dirToGo = transform.forward * 1f;
                break;
            case 2:
                dirToGo = transform.forward * -1f;
                break;
            case 3:
                rotateDir = transform.up * 1f;
                break;
            case 4:
                rotateDir = transform.up * -1f;
                break;
            case 5:
                dirToGo = transform.right * -0.75f;
                break;
            case 6:
                dirToGo = transform.right * 0.75f;
                break;
        }//end switch
        // Turn angle is fixedDeltaTime × 200 degrees. At 0.02 s that is 4 degrees per step.
        transform.Rotate (rotateDir, Time.fixedDeltaTime * 200f);
        // VelocityChange ignores mass and adds 3 units/s forward or back, or 2.25 units/s
        // sideways, on each step that takes the action.
        m_AgentRb.AddForce (dirToGo * 3f,
            ForceMode.VelocityChange);

        timeStep++; //update actions taken

        //tell console what's happening
        Monitor.Log ("Time Step", timeStep.ToString ());
        Monitor.Log ("Step Reward", GetReward ().ToString ());
        Monitor.Log ("Cumulative Reward", GetCumulativeReward ().ToString ());

    }//end move agent

    //Listener for actions during play: Listens to what actions are asked of the agent and sends those actions to MoveAgent
    public override void AgentAction (float[] vectorAction, string textAction) {
        MoveAgent (vectorAction);
    }

    //Move Agent with key presses
    public override float[] Heuristic () {

        // D is checked first, so it wins when several keys are held. No key maps to the strafe
        // actions 5 and 6.
        if (Input.GetKey (KeyCode.D)) {
            return new float[] { 3 };
        }
        if (Input.GetKey (KeyCode.W)) {
            return new float[] { 1 };
        }
        if (Input.GetKey (KeyCode.A)) {
            return new float[] { 4 };
        }
        if (Input.GetKey (KeyCode.S)) {
            return new float[] { 2 };
        }

        return new float[] { 0 };
    }

}
