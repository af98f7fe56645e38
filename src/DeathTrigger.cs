using UnityEngine;
using LorroRa;

/// <summary>
/// Placed on zones the player must not enter: plays the death sound and respawns the player.
/// </summary>
public class DeathTrigger : PlayerTrigger
{
    protected override void OnPlayerEnter()
    {
        // Both tools are looked up on every entry. The death sound is started before the respawn.
        APS.instance.GetTool<MusicSoundTool>().PlayDeath();
        APS.instance.GetTool<LevelLogicTool>().RespawnPlayer();
    }
}
