/*
 * Level logic with one registered trigger that turns on gravigun shooting for the current player
 * and changes the music. Only the call that finds shooting still disabled does anything.
 */
#region using


#endregion

namespace ProjectFluid
{
    public class Level115_Hail_to_the_King : LevelLogicBase
    {
        public static Level115_Hail_to_the_King Create()
        {
            return new Level115_Hail_to_the_King();
        }

        public Level115_Hail_to_the_King()
        {
            SetTriggers(new GameLogic.OnTrigger[] { new GameLogic.OnTrigger(OnGravigunSplash) });
        }

        public void OnGravigunSplash()
        {
            if (GameManager.Scene.CurrentPlayer.CanShootWithGravigun)
            {

            }
            else
            {
                // The flag is set before the music call, so later firings take the empty branch
                // and the music instruction is sent once per off-to-on change.
                GameManager.Scene.CurrentPlayer.CanShootWithGravigun = true;
                GameManager.MusicManager.PlayMusicFromInstruction("1|1|gravgun_before|bg_silent_projectortheme_hall1", false);
            }
        }
    }
}
