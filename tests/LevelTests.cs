// Each level built by the start's scene builder and stepped as the program steps it. One class, so
// that no two tests share the scene at once.
using System;
using System.Collections.Generic;
using MLAgents;
using UnityEngine;
using Xunit;

public class LevelTests {

    // Builds the level and takes its first step, which spawns agent and balls, without physics.
    static Level Spawn (string name) {
        Level level = Level.Build (name);
        level.academy.EnvironmentStep (new float[] { 0 });
        return level;
    }

    static void Step (Level level, float action) {
        level.academy.EnvironmentStep (new float[] { action });
        Physics.Simulate (Time.fixedDeltaTime);
    }

    // Puts target ahead of the agent on its facing; a negative distance is behind it.
    static void Place (Level level, GameObject target, float ahead) {
        target.transform.position = level.agent.transform.position + level.agent.transform.forward * ahead;
    }

    // Steps with action until a contact ends the episode, each step before it giving shaping (the
    // first is scored against the distance from before the placing); returns the contact step's reward.
    static float RunToContact (Level level, float action, float shaping) {
        Step (level, action);
        for (int i = 0; i < 100; i++) {
            Step (level, action);
            if (level.agent.IsDone ()) {
                return level.agent.GetReward ();
            }
            Assert.Equal (shaping, level.agent.GetReward (), 4);
        }
        throw new Exception ("no contact");
    }

    // The step after a contact starts a new episode, agent and ball on whole x and z from min to max - 1.
    static void AssertRespawn (Level level, int min, int max) {
        level.academy.EnvironmentStep (new float[] { 0 });
        Assert.False (level.agent.IsDone ());
        Assert.Equal (-0.01f, level.agent.GetCumulativeReward (), 4);
        foreach (GameObject body in new GameObject[] { level.agent.gameObject, level.teamBall }) {
            foreach (float c in new float[] { body.transform.position.x, body.transform.position.z }) {
                Assert.Equal (Math.Floor (c), c);
                Assert.InRange (c, min, max - 1);
            }
        }
    }

    // The agent's facing points at its ball on the ground plane.
    static void AssertFacesTeamBall (Level level) {
        Vector3 d = level.teamBall.transform.position - level.agent.transform.position;
        Vector3 f = level.agent.transform.forward;
        Assert.Equal (0f, f.x * d.z - f.z * d.x, 3);
        Assert.True (f.x * d.x + f.z * d.z >= 0f);
    }

    static void AssertNear (Vector3 expected, Vector3 actual) {
        Assert.True (Vector3.Distance (expected, actual) < 1e-4f, expected + " != " + actual);
    }

    [Fact]
    public void L1ObservesFourteenShapesTheApproachAndWinsAtTheBall () {
        Level level = Spawn ("L1");
        Assert.Equal (14, level.agent.vectorObs.Count);
        Place (level, level.teamBall, 4f);
        Assert.Equal (5.01f, RunToContact (level, 1, 0.01f), 4);
        AssertRespawn (level, -10, 10);
    }

    [Fact]
    public void L1smallObservesThirteenMovesAsMoveAgentSaysAndWins () {
        Level level = Spawn ("L1small");
        Assert.Equal (13, level.agent.vectorObs.Count);
        Rigidbody body = level.agent.GetComponent<Rigidbody> ();
        Vector3[] moves = { new Vector3 (0f, 0f, -3f), new Vector3 (0f, 0f, 3f),
            new Vector3 (2.25f, 0f, 0f), new Vector3 (-2.25f, 0f, 0f) };
        for (int action = 1; action <= 4; action++) {
            Vector3 before = body.velocity;
            level.academy.EnvironmentStep (new float[] { action });
            AssertNear (moves[action - 1], body.velocity - before);
        }
        Place (level, level.teamBall, -3f);
        Assert.Equal (5.01f, RunToContact (level, 1, 0.01f), 4);
        AssertRespawn (level, -2, 2);
    }

    [Fact]
    public void L2SeesByRaysIsShapedByTheAcademyAndLosesAtTheOpposingBall () {
        Level level = Spawn ("L2");
        AssertFacesTeamBall (level);
        Place (level, level.teamBall, 3f);
        Place (level, level.opposingBall, -3f);
        Step (level, 0);
        List<float> obs = level.agent.vectorObs;
        Assert.Equal (216, obs.Count);
        // Ray 9 (90 degrees) points ahead and ray 27 behind: ball, oppBall, wall, blueAgent, nothing, distance.
        Assert.Equal (new float[] { 1, 0, 0, 0, 0 }, obs.GetRange (9 * 6, 5));
        Assert.Equal (2.5f / 2000f, obs[9 * 6 + 5], 6);
        Assert.Equal (new float[] { 0, 1, 0, 0, 0 }, obs.GetRange (27 * 6, 5));
        Assert.Equal (1f, obs[0 * 6 + 4]);
        Step (level, 0);
        Assert.Equal (-0.01f, level.agent.GetReward (), 4);
        level.agent.AgentAction (new float[] { 0 }, "");
        Assert.Equal (-0.01f, level.agent.GetReward (), 4);
        Assert.Equal (-5.03f, RunToContact (level, 2, -0.03f), 4);
    }

    [Fact]
    public void L2smallWinsAtTheBallAndRespawnsInItsArena () {
        Level level = Spawn ("L2small");
        AssertFacesTeamBall (level);
        Place (level, level.teamBall, 3f);
        Place (level, level.opposingBall, -3f);
        Assert.Equal (5.01f, RunToContact (level, 1, 0.01f), 4);
        AssertRespawn (level, -5, 5);
        AssertFacesTeamBall (level);
    }

    [Fact]
    public void L3CountsBothShapingCallsAndWinsAtTheOpposingTeam () {
        Level level = Spawn ("L3");
        AssertFacesTeamBall (level);
        Place (level, level.teamBall, 20f);
        Place (level, level.opposingTeam, 4f);
        Place (level, level.opposingBall, -3f);
        Step (level, 0);
        Step (level, 0);
        Assert.Equal (-0.02f, level.agent.GetReward (), 4);
        Assert.Equal (5f, RunToContact (level, 1, 0f), 4);
    }

    [Fact]
    public void KeysPlayThroughHeuristic () {
        Level level = Spawn ("L1");
        string[] keys = { "w", "s", "a", "d", "wd", "" };
        float[] actions = { 1, 2, 4, 3, 3, 0 };
        for (int i = 0; i < keys.Length; i++) {
            Input.inputString = keys[i];
            Assert.Equal (actions[i], level.agent.Heuristic ()[0]);
        }
        Input.inputString = "w";
        level.academy.EnvironmentStep (null);
        AssertNear (level.agent.transform.forward * 3f, level.agent.GetComponent<Rigidbody> ().velocity);
    }

    [Fact]
    public void ActionsAreFlooredAndOutOfRangeOnesLeaveTheAgentStill () {
        Level level = Spawn ("L1");
        Rigidbody body = level.agent.GetComponent<Rigidbody> ();
        Vector3 forward = level.agent.transform.forward;
        level.academy.EnvironmentStep (new float[] { 1.9f });
        AssertNear (forward * 3f, body.velocity);
        level.academy.EnvironmentStep (new float[] { 7f });
        AssertNear (forward * 3f, body.velocity);
        AssertNear (forward, level.agent.transform.forward);

        level = Spawn ("L1small");
        level.academy.EnvironmentStep (new float[] { 5f });
        AssertNear (Vector3.zero, level.agent.GetComponent<Rigidbody> ().velocity);
    }

    [Fact]
    public void TurningChangesFacingButNotPlace () {
        foreach (float action in new float[] { 3, 4 }) {
            Level level = Spawn ("L2");
            Vector3 forward = level.agent.transform.forward;
            Vector3 right = level.agent.transform.right;
            level.academy.EnvironmentStep (new float[] { action });
            Vector3 turn = level.agent.transform.forward - forward;
            // 3 turns toward the agent's right, 4 toward its left, 4 degrees a step.
            Assert.Equal (action == 3 ? 1 : -1, Math.Sign (turn.x * right.x + turn.z * right.z));
            Assert.Equal (2 * Math.Sin (Math.PI / 90), Vector3.Distance (turn, Vector3.zero), 4);
            AssertNear (Vector3.zero, level.agent.GetComponent<Rigidbody> ().velocity);
        }
    }
}
