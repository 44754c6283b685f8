// The host of a level: it does the engine's part (builds the scene, sends Start, steps physics) and
// the trainer's (one action or the keys typed, a line of standard input each fixed step).
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using MLAgents;

// A level's scene, its objects made in code and their fields set as the editor would.
public class Level {

    /// <summary>
    /// These are the objects that the host and the tests read after the build. opposingBall stays
    /// null in L1 and L1small, and opposingTeam is set only in L3.
    /// </summary>
    public Academy academy;
    public Agent agent;
    public GameObject teamBall;
    public GameObject opposingBall;
    public GameObject opposingTeam;

    // Empties the scene and builds the level name; null for an unknown level.
    public static Level Build (string name) {
        // Each known name fixes the three script types and whether an opposing ball is made. Any
        // other name, including one in the wrong case such as "l1", falls through to null, and
        // Main then prints the usage.
        switch (name) {
            case "L1":
                return Build<DodgeBallAcademyL1, PlayerScriptL1, DodgeBallControllerL1> (false);
            case "L1small":
                return Build<DodgeBallAcademyL1small, PlayerScriptL1small, DodgeBallControllerL1small> (false);
            case "L2":
                return Build<DodgeBallAcademyL2, PlayerScriptL2, DodgeBallControllerL2> (true);
            case "L2small":
                return Build<DodgeBallAcademyL2small, PlayerScriptL2small, DodgeBallControllerL2small> (true);
            case "L3":
                return Build<DodgeBallAcademyL3, PlayerScriptL3, DodgeBallControllerL3> (true);
        }
        return null;
    }

    static Level Build<TAcademy, TPlayer, TController> (bool withOpposingBall)
        where TAcademy : Academy, new () where TPlayer : Agent, new () where TController : MonoBehaviour, new () {
        // The scene is emptied first so that the Start messages below, and every later
        // FindObjectsOfType, see only this level's objects, even when one process builds several
        // levels in turn.
        UnityEngine.Object.ClearScene ();
        // L3 is told apart by its controller type alone. In L3 the agent is red, carries the
        // controller itself, and plays against a tagged team object instead of a second
        // controller.
        bool l3 = typeof (TController) == typeof (DodgeBallControllerL3);
        Level level = new Level ();
        level.academy = new GameObject ("Academy").AddComponent<TAcademy> ();

        GameObject agent = Body ("Agent", l3 ? "redAgent" : "blueAgent");
        // This is added before the player script, whose Awake runs inside AddComponent, so the
        // perception component already exists by then.
        agent.AddComponent<RayPerception> ();
        level.agent = agent.AddComponent<TPlayer> ();
        level.teamBall = Body ("Ball", "ball");
        // Every field is set before Start is sent below, so each script's Start sees these values
        // as it would see values set in the editor.
        Set (level.agent, "teamBall", level.teamBall);
        if (l3) {
            Set (agent.AddComponent<TController> (), "owningAgent", level.agent, "opposingTeamTag", "blueAgent");
            level.opposingTeam = new GameObject ("Opposing team");
            level.opposingTeam.tag = "blueAgent";
            // The team object gets a collider but no Rigidbody, so Physics.Simulate never moves
            // it; it stays where it is placed and still takes contacts.
            level.opposingTeam.AddComponent<SphereCollider> ();
            level.opposingTeam.transform.position = new Vector3 (0f, 0.5f, 0f);
        } else {
            Set (level.teamBall.AddComponent<TController> (), "owningAgent", level.agent, "agentTag", "blueAgent");
        }
        if (withOpposingBall) {
            level.opposingBall = Body ("Opposing ball", "oppBall");
            Set (level.agent, "opposingBall", level.opposingBall);
            if (!l3) {
                // In L2 and L2small the opposing ball gets its own controller with the tags
                // swapped: its own agent is red, and its opponent, the one agent built here, is
                // blue.
                Set (level.teamBall.GetComponent<TController> (), "opposingAgentTag", "redAgent");
                Set (level.opposingBall.AddComponent<TController> (), "agentTag", "redAgent",
                    "opposingAgent", level.agent, "opposingAgentTag", "blueAgent");
            }
        }

        // Start goes out once, after every field is set, to each object in creation order; Awake
        // already ran inside each AddComponent.
        foreach (GameObject gameObject in UnityEngine.Object.FindObjectsOfType<GameObject> ()) {
            gameObject.SendMessage ("Start", null);
        }
        return level;
    }

    /// <summary>
    /// The sphere's default radius is 0.5, so two bodies touch once their centres are less than 1
    /// apart.
    /// </summary>
    static GameObject Body (string name, string tag) {
        GameObject body = new GameObject (name);
        body.tag = tag;
        body.AddComponent<Rigidbody> ();
        body.AddComponent<SphereCollider> ();
        return body;
    }

    // Sets public fields by name, pairs of name and value.
    static void Set (object target, params object[] fields) {
        // GetField finds only public fields, so a misspelt or non-public name gives null and
        // throws here. An odd count of arguments throws on the missing value.
        for (int i = 0; i < fields.Length; i += 2) {
            target.GetType ().GetField ((string) fields[i]).SetValue (target, fields[i + 1]);
        }
    }
}

public static class Program {

    public static int Main (string[] args) {
        Level level = args.Length == 1 ? Level.Build (args[0]) : null;
        if (level == null) {
            Console.Error.WriteLine ("usage: dotnet run --project example -- L1|L1small|L2|L2small|L3 < steps.txt");
            return 1;
        }
        string line;
        int step = 0;
        // Each line of input is one fixed step, until standard input ends.
        while ((line = Console.ReadLine ()) != null) {
            float value;
            // A line that parses as a number, such as "2" or "1.5", becomes the single trainer
            // action. Any other line, such as "wd" or an empty one, gives null, so each agent acts
            // on its Heuristic, which reads the keys set on the next line.
            float[] action = float.TryParse (line, NumberStyles.Float, CultureInfo.InvariantCulture, out value)
                ? new float[] { value } : null;
            Input.inputString = line;
            // The step comes before the physics so that velocities set by the actions move the
            // bodies in this same step. Rewards added by contacts during Simulate still count in
            // this step's printed reward, because the reward is cleared only at the start of the
            // next EnvironmentStep.
            level.academy.EnvironmentStep (action);
            Physics.Simulate (Time.fixedDeltaTime);
            Agent agent = level.agent;
            // When there is no numeric action, the printed action comes from a fresh Heuristic
            // call, made while the same keys are still set.
            Console.WriteLine (string.Format (CultureInfo.InvariantCulture,
                "step {0} action {1} reward {2:0.###} cumulative {3:0.###} done {4} agent {5} ball {6}{7} obs {8}",
                ++step, (action ?? agent.Heuristic ())[0], agent.GetReward (), agent.GetCumulativeReward (),
                agent.IsDone (), agent.transform.position, level.teamBall.transform.position,
                level.opposingBall == null ? "" : " oppBall " + level.opposingBall.transform.position,
                string.Join (" ", agent.vectorObs.Select (o => o.ToString ("0.###", CultureInfo.InvariantCulture)))));
        }
        return 0;
    }
}
