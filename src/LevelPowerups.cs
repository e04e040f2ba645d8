/*
 * Holds helpers that grant the player lives or powerups through the shared Player and HUDManager
 * instances. Start reads the current level number from VisibilityManager.
 */
using UnityEngine;

public class LevelPowerups : MonoBehaviour
{
    public MeshRenderer foreground;
    // Use this for initialization
    private void Start()
    {
        int levelnumber = VisibilityManager.Ptr.level.levelNumber;
    }

    private void SetForegroundAlpha(float alpha ) {
        Color tmpCol = Color.white;
        tmpCol.a = alpha;
        HUDManager.shared.ActivatePowerupIndicator( PowerupType.XRAY);
    }

    /// <summary>
    /// The cap is raised before ResetLives is called, so that call already sees a cap of 4.
    /// </summary>
    private void GiveExtraLife() {
        Player.shared.maxLives = 4;
        Player.shared.ResetLives();
    }

    private void GiveDoubleJump() {
        Player.shared.ActivatePowerup(PowerupType.DOUBLEJUMP);
    }

    private void GiveInvincibility() {
        Player.shared.ActivatePowerup(PowerupType.INVINCIBILITY);
    }


}
