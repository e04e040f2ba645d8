/// <summary>
/// Unlocks the full game once billing reports it bought or restored.
/// </summary>
public static class ShopItemController
{
	public static void UnlockAll()
	{
		CloudPlayerPrefs.Ptr().SetInt("UNLOCK_ALL", 1);

		// The world map thanks the player the next time it opens.
		WorldMapHUDManager.GameWasUnlocked = true;
	}
}
