/*
 * Stores four leaderboard row highlight colours in a ScriptableObject asset created from the UI
 * menu, so each theme asset can set its own palette.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New Leaderboard Theme", menuName = "UI/Leaderboard Theme")]
public class LeaderboardTheme : ScriptableObject
{
	[Header("Row Highlight Colors")]
	public Color normalColor = Color.white;
	public Color newPbColor = new Color(0.2f, 0.8f, 0.2f); // Vibrant Green
	public Color oldPbColor = new Color(0.6f, 0.6f, 0.6f); // Faded Gray
	public Color currentRunColor = new Color(0.8f, 0.8f, 0.2f); // Yellow/Gold
}
