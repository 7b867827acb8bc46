using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A dialog that shows Message, set before the scene "AlertDialog" is loaded.
/// </summary>
public class AlertDialog : MonoBehaviour {
	public static string Message;
	public Text textMessage;

	void Start () {
		textMessage.text = Message;
	}

	public void Close() {
		Destroy(gameObject);
	}
}
