using Microsoft.Xna.Framework;


namespace ProjectFluid
{
    /// <summary>
    /// The credits level has no start logic, so it shows no level title.
    /// </summary>
    public class Level34_CREDITS : LevelLogicBase
    {
        public static Level34_CREDITS Create()
        {
            return new Level34_CREDITS();
        }

        public override void OnStartLevel()
        {
        }
    }
}
