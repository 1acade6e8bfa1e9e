using UnityEngine;

/// <summary>
/// The computer opponent's turns.
/// </summary>
public class LogicAI : MonoBehaviour {
}
