using UnityEngine;
using LorroRa;

public class PlayerRef : MonoBehaviour
{
	/// <summary>
	/// Registers this object's transform once, at Start, as the player for the level logic tool.
	/// </summary>
	void Start()
	{
		Welradex.Singleton<APS>.instance.GetTool<LevelLogicTool>().ReferencePlayer(transform); // Actual instance of the player object in the level provided for LLTools to use
	}
}
