/*
 * Holds the display and sound choices that are read from and written to the user config.
 */
namespace ProjectFluid_PCClient
{
    public class OptionsTable
    {
        public int Width;
        
        public int Height;
        
        public bool Windowed;
        
        public bool NoVSync;
       
        public bool NoSound;
        
        public QualityLevel Quality;
    }
}
