/*
 * Tracks hidden-painting achievements. GetInvTriggerAchID turns a trigger name into a slot index,
 * and InvAchievmentTriggered sets that slot in GameManager.UnlockedAchievments. Only the first
 * unlock of a slot shows a progress overlay and plays a sound. Slots 1 through 11 are counted, and
 * slot 0 is left out everywhere.
 */
namespace ProjectFluid
{
	public static class Achievements {
		const int HiddenPaintingMaxIndex = 11;
		const int HiddenPaintingCount = 11;
		
		public static int GetInvTriggerAchID(string idName)
		{
			switch(idName)
			{
				case "pt01": return 0;
				case "pt02": return 1;
				case "pt03": return 2;
				case "pt04": return 3;
				case "pt05": return 4;
				case "pt06": return 5;
				case "pt07": return 6;
				case "pt08": return 7;
				case "pt09": return 8;
				case "pt10": return 9;
				case "pt11": return 10;
				case "pt12": return 11;
				default: return -1;
			}
		}
		
		// triggerID: id of achievement
		public static void InvAchievmentTriggered(int  triggerID)
		{
			// Accepts only indices 1 to 11, so the -1 returned for an unknown name does nothing.
			// Reading the old value before setting it keeps repeat triggers silent.
			if  ( triggerID>=0 && triggerID <= 11 && triggerID != 0)
			{
				bool wasUnlocked = GameManager.UnlockedAchievments[triggerID];
				
				GameManager.UnlockedAchievments[triggerID] = true;
				if (!wasUnlocked)
				{
					OnFoundNewPainting();
				}
			}
		
		}
		
		private static void OnFoundNewPainting() {
			var textOverlayFont = GameManager.GameContentManager.Load<Microsoft.Xna.Framework.Graphics.SpriteFont>("QuartzMS");
			// For example, with slots 1, 4 and 9 set, the overlay reads "3 of 11 hidden paintings
			// found".
			GameManager.OverlayManager.Set("paintFound", new TextOverlay(GetFoundPaintingsCount().ToString() + " of " + HiddenPaintingCount.ToString() + " hidden paintings found", new Microsoft.Xna.Framework.Vector2(0.5f, 0.65f), new Microsoft.Xna.Framework.Color(1f, 1f, 1f, 1f), true, textOverlayFont, true, 5f));
			GameManager.SoundManager.AddNewSimpleSound("achievement", 1f, 0f, false).Play();
		}
		
		public static int GetFoundPaintingsCount() {
			int count = 0;
			for (int i = 0; i <= HiddenPaintingMaxIndex; i++) {
				if (i != 0 && GameManager.UnlockedAchievments[i]) {
					count++;
				}
			}
			return count;
		}
	}
}
