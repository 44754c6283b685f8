/*
 * Holds team scores, score Text slots and the PlayerScriptL1small reference that the agent fills
 * in during its Start. Start turns on the Monitor overlay; reset and step do nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using MLAgents;

public class DodgeBallAcademyL1small : Academy {

    public int blueTeamScore;
    public int redTeamScore;

    public Text blueTeamScoreText;
    public Text redTeamScoreText;

    public PlayerScriptL1small trainScript;

    void Start () {
        Monitor.SetActive (true);
    }

    public override void AcademyReset () {
    }

    public override void AcademyStep () {
    }
}
