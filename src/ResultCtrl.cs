using UnityEngine;

/// <summary>
/// The result screen. fromGame is set when a game has just ended there, and CheckCards when the
/// cards are to be checked again.
/// </summary>
public class ResultCtrl : MonoBehaviour {
	public static bool fromGame;
	public static bool CheckCards;
}
