/*
 * Keeps the game's display, audio, controller and key-binding settings and moves them to and from
 * a plain text stream of "Name=Value" lines. The stream constructor starts from the field defaults
 * and overwrites only the keys it finds and can parse, so a missing, partial or damaged file still
 * yields a usable table. Save writes every key the constructor recognises, and numbers use one
 * fixed culture, so a saved file loads back into the same values.
 */
using System;
using System.IO;
using System.Linq;
using QUARAREN;
using Microsoft.Xna.Framework.Input;

namespace ProjectFluid
{
  public class GameSettingsTable
  {
    /// <summary>
    /// Numbers are read and written with the en-US culture, so the decimal separator stays "."
    /// whatever the player's regional settings are; without this, a volume saved as "0.45" could
    /// fail to parse on a machine using "," as the separator.
    /// </summary>
    private static readonly System.Globalization.CultureInfo FILE_CULTURE_INFO =
      System.Globalization.CultureInfo.GetCultureInfo("en-US");

    public int Width = 0;
    public int Height = 0;
    public bool NoVSync = false;
    public bool NoSound = false;
    public QualityLevel Quality = QualityLevel.High;
    public TextureResolutionLevel TextureResolution = TextureResolutionLevel.High;
    public int AdapterIndex = 0;
    public int Fov = 65;
    public WindowMode WindowMode = WindowMode.BorderlessFullscreen;
    public float MusicVolume = 0.45f;
    public float SoundVolume = 0.75f;
    public bool YInverted = false;
    public bool NoVibration = false;
    public int ControllerSensitivity = 5;
    public float Brightness = 0.5f;
    /// <summary>
    /// RespondToInput and MenuMode are neither written by Save nor read by the stream constructor,
    /// so a loaded table keeps their defaults; only Clone carries their current values over.
    /// </summary>
    public bool RespondToInput = true;
    public bool MenuMode = false;
    public Keys KeyForward = Keys.W;
    public Keys KeyLeft = Keys.A;
    public Keys KeyRight = Keys.D;
    public Keys KeyBack = Keys.S;
    public Keys KeyJump = Keys.Space;
    public Keys KeyAction = Keys.F;
    public Keys KeyFastReverse = Keys.LeftShift;
    public Keys KeyTimepadAlternative = Keys.J;
    public Keys KeyShootAlternative = Keys.H;

    /// <summary>
    /// True only for WindowMode.Windowed; BorderlessFullscreen and any other mode give false.
    /// </summary>
    public bool Windowed { get { return WindowMode == WindowMode.Windowed; } }

    /// <summary>
    /// Every field is a number, bool or enum, so the shallow MemberwiseClone copy shares no state
    /// with the original and can be edited freely.
    /// </summary>
    public GameSettingsTable Clone()
    {
      return (GameSettingsTable)MemberwiseClone();
    }

    public GameSettingsTable() { }
    /// <summary>
    /// A null stream leaves every field at its default; logger is used only when a line fails, so
    /// it must not be null if the stream can hold bad lines.
    /// </summary>
    public GameSettingsTable(Stream loadStream, Logger logger)
    {
      if (loadStream == null)
        return;

      // Disposing the StreamReader also closes loadStream, so callers must not use the stream
      // after construction.
      using (TextReader reader = new StreamReader(loadStream))
      {
        string line;
        while ((line = reader.ReadLine()) != null)
        {
          // A line must split into exactly two parts, so an empty line, a line without "=", or a
          // value that itself holds "=" (as in "A=B=C", three parts) is logged and skipped.
          var splat = line.Split('=');
          if (splat.Length == 2)
          {
            // Each line is parsed in its own try, so one bad value is logged and leaves only that
            // field at its previous value while the later lines still load.
            try
            {
              var name = splat[0];
              var value = splat[1];
              // Names are matched case-sensitively, and an unknown name matches no case and is
              // ignored without a warning.
              switch (name)
              {
                case "Width":
                  Width = int.Parse(value, FILE_CULTURE_INFO);
                  break;

                case "Height":
                  Height = int.Parse(value, FILE_CULTURE_INFO);
                  break;

                case "NoVSync":
                  NoVSync = bool.Parse(value);
                  break;

                case "NoSound":
                  NoSound = bool.Parse(value);
                  break;

                case "Quality":
                  // Enum.Parse is case-sensitive here and also accepts a numeric string, so "High"
                  // and the member's integer value both load, while "high" throws and is logged.
                  Quality = (QualityLevel)Enum.Parse(typeof(QualityLevel), value);
                  break;

                case "TextureResolution":
                  TextureResolution = (TextureResolutionLevel)Enum.Parse(typeof(TextureResolutionLevel), value);
                  break;

                case "WindowMode":
                  WindowMode = (WindowMode)Enum.Parse(typeof(WindowMode), value);
                  break;

                // The file key is "FOV" in capitals, not the field name Fov; Save writes the same
                // key.
                case "FOV":
                  // The field of view is clamped to the range 55 to 120, so "FOV=30" gives 55 and
                  // "FOV=200" gives 120; the other numbers are stored without any range check.
                  Fov = Math.Max(55, Math.Min(120, int.Parse(value, FILE_CULTURE_INFO)));
                  break;

                case "AdapterIndex":
                  AdapterIndex = int.Parse(value, FILE_CULTURE_INFO);
                  break;

                case "MusicVolume":
                  MusicVolume = float.Parse(value, FILE_CULTURE_INFO);
                  break;

                case "NoVibration":
                  NoVibration = bool.Parse(value);
                  break;

                case "SoundVolume":
                  SoundVolume = float.Parse(value, FILE_CULTURE_INFO);
                  break;

                case "YInverted":
                  YInverted = bool.Parse(value);
                  break;

                case "ControllerSensitivity":
                  ControllerSensitivity = int.Parse(value, FILE_CULTURE_INFO);
                  break;

                case "Brightness":
                  Brightness = float.Parse(value, FILE_CULTURE_INFO);
                  break;

                case "KeyForward":
                  KeyForward = (Keys)Enum.Parse(typeof(Keys), value);
                  break;

                case "KeyLeft":
                  KeyLeft = (Keys)Enum.Parse(typeof(Keys), value);
                  break;

                case "KeyRight":
                  KeyRight = (Keys)Enum.Parse(typeof(Keys), value);
                  break;

                case "KeyBack":
                  KeyBack = (Keys)Enum.Parse(typeof(Keys), value);
                  break;

                case "KeyJump":
                  KeyJump = (Keys)Enum.Parse(typeof(Keys), value);
                  break;

                case "KeyAction":
                  KeyAction = (Keys)Enum.Parse(typeof(Keys), value);
                  break;

                case "KeyFastReverse":
                  KeyFastReverse = (Keys)Enum.Parse(typeof(Keys), value);
                  break;

                case "KeyShootAlternative":
                  KeyShootAlternative = (Keys)Enum.Parse(typeof(Keys), value);
                  break;

                case "KeyTimepadAlternative":
                  KeyTimepadAlternative = (Keys)Enum.Parse(typeof(Keys), value);
                  break;
              }
            } catch (Exception e)
            {
              // ToString is not overridden here, so the warning's source is the class's full type
              // name.
              logger.LogWarning(ToString(), "CTor", "Unable to parse line \"" + line + "\": " + e.Message, 0);
            }
          } else
            logger.LogWarning(ToString(), "CTor", "Unable to parse line \"" + line + "\"", 0);
        }
      }
    }

    public void Save(Stream saveStream, Logger logger)
    {
      // Disposing the StreamWriter flushes the text and closes saveStream; logger is not used by
      // Save.
      using (TextWriter writer = new StreamWriter(saveStream))
      {
        writer.WriteLine("Width=" + Width.ToString(FILE_CULTURE_INFO.NumberFormat));
        writer.WriteLine("Height=" + Height.ToString(FILE_CULTURE_INFO.NumberFormat));
        // Bools and enums are written with their default names ("True", "High"), the same forms
        // bool.Parse and Enum.Parse accept on load.
        writer.WriteLine("NoVSync=" + NoVSync);
        writer.WriteLine("NoSound=" + NoSound);
        writer.WriteLine("Quality=" + Quality);
        writer.WriteLine("TextureResolution=" + TextureResolution);
        writer.WriteLine("WindowMode=" + WindowMode);
        writer.WriteLine("FOV=" + Fov.ToString(FILE_CULTURE_INFO.NumberFormat));
        writer.WriteLine("AdapterIndex=" + AdapterIndex.ToString(FILE_CULTURE_INFO.NumberFormat));
        writer.WriteLine("MusicVolume=" + MusicVolume.ToString(FILE_CULTURE_INFO.NumberFormat));
        writer.WriteLine("NoVibration=" + NoVibration);
        writer.WriteLine("SoundVolume=" + SoundVolume.ToString(FILE_CULTURE_INFO.NumberFormat));
        writer.WriteLine("YInverted=" + YInverted);
        writer.WriteLine("ControllerSensitivity=" + ControllerSensitivity.ToString(FILE_CULTURE_INFO.NumberFormat));
        writer.WriteLine("Brightness=" + Brightness.ToString(FILE_CULTURE_INFO.NumberFormat));
        // Keys are written by enum name, such as "LeftShift", and read back with Enum.Parse by the
        // constructor.
        writer.WriteLine("KeyForward=" + KeyForward.ToString());
        writer.WriteLine("KeyLeft=" + KeyLeft.ToString());
        writer.WriteLine("KeyRight=" + KeyRight.ToString());
        writer.WriteLine("KeyBack=" + KeyBack.ToString());
        writer.WriteLine("KeyJump=" + KeyJump.ToString());
        writer.WriteLine("KeyAction=" + KeyAction.ToString());
        writer.WriteLine("KeyFastReverse=" + KeyFastReverse.ToString());
        writer.WriteLine("KeyShootAlternative=" + KeyShootAlternative.ToString());
        writer.WriteLine("KeyTimepadAlternative=" + KeyTimepadAlternative.ToString());
      }
    }
  }
}
