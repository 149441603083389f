/*
 * Names the intro sequence stages as ints, with NONE at 0 and each later member one higher, ending
 * at DONE.
 */
namespace ProjectFluid
{
	public enum IntroSequenceState : int
	{
		NONE = 0,
		FIRST_SPLASH,
		FIRST_FADE_IN,
		ZEROTH_BREAK,
		RED_MAGIC,
		FIRST_BREAK,
		MAGIC_HANGOUT_0,
		MAGIC_HANGOUT_1,
		MAGIC_HANGOUT_2,
		SECOND_BREAK,
		FIRST_THUNDERBOLTS,
		WAIT_FOR_PLAYER_TURNAROUND,
		THIRD_BREAK,
		CAMERA_TRANSIT_TO_FACE_MAGIC,
		SECOND_THUNDERBOLTS,
		PLAYER_RELEASED,
		FOURTH_BREAK,
		DONE
    }
}
