/*
 * Each academy step calls rewardTimeStep on the registered PlayerScriptL3, so trainScript must be
 * set by that agent's Start first.
 */
using UnityEngine;
using UnityEngine.UI;
using MLAgents;

public class DodgeBallAcademyL3 : Academy {

	public int blueTeamScore;
	public int redTeamScore;

	public Text blueTeamScoreText;
	public Text redTeamScoreText;

	public PlayerScriptL3 trainScript;

	void Start() {
	}

    public override void AcademyReset () {
    }

    public override void AcademyStep () {
        trainScript.rewardTimeStep ();
    }
}
