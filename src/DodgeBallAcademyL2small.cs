/*
 * Each academy step calls rewardTimeStep on the registered PlayerScriptL2small, so trainScript
 * must be set by that agent's Start before stepping begins.
 */
using UnityEngine;
using UnityEngine.UI;
using MLAgents;

public class DodgeBallAcademyL2small : Academy {

    public int blueTeamScore;
    public int redTeamScore;

    public Text blueTeamScoreText;
    public Text redTeamScoreText;

    public PlayerScriptL2small trainScript;

    void Start () {
    }

    public override void AcademyReset () {
    }

    public override void AcademyStep () {
        trainScript.rewardTimeStep ();
    }
}
