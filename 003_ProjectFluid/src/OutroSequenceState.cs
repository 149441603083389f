/*
 * Names the outro sequence stages as ints, starting at NONE = 0 and ending at DONE.
 */
namespace ProjectFluid
{
	public enum OutroSequenceState : int
	{
		NONE = 0,
		FIRST_THUNDERBOLTS,
		FIRST_BREAK,
		TURN_CAMERA,
		SECOND_BREAK,
		SECOND_THUNDERBOLTS,
		MOVE_BACK,
		THIRD_BREAK,
		HANGOUT_1,
		HANGOUT_2,
		HANGOUT_3,
		FOURTH_BREAK,
		MOVE_FORWARD,
		TURN_AROUND,
		FIFTH_BREAK,
		FADE_OUT,
		END_SPLASH,
		DONE
    }
}
