/*
 * Named values shared across the game: saber and shot positions, axes, themes, indicator kinds,
 * themed asset slots and UI element types.
 */
namespace JediTrainer
{
	public enum SABER_POSITION
	{
		LEFT,
		RIGHT,
		MIDDLE
	}

	public enum SHOT_POSITION
	{
		LEFT,
		RIGHT,
		MIDDLE
	}

	public enum MATCH_AXIS
	{
		X,
		Y,
		Z
	}

	public enum THEME
	{
		JEDI,
		SITH,
		DROID,
		NONE
	}

	public enum INDICATOR
	{
		PATTERN,
		SHOT
	}

	/// <summary>
	/// Asset values are explicit and run without gaps from 0 to 36, so they can be cast to and from
	/// int.
	/// </summary>
	public enum THEME_ASSET
	{
		NONE				= 0,

		PHASE_1				= 1,
		PHASE_2				= 2,
		PHASE_3				= 3,
		PHASE_4				= 4,

		END_0_STARS			= 5,
		END_1_STARS			= 6,
		END_2_STARS			= 7,
		END_3_STARS			= 8,
		END_4_STARS			= 9,
		END_5_STARS 		= 10,

		START_WELCOME		= 11,
		READY_TO_START		= 12,
		MASTER				=	13,
		PAUSE_MESSAGE		= 14,
		CONTAINER_BACKGROUND =	15,
		TUTORIAL_GENERIC_PASS =	16,
		TUTORIAL_GENERIC_FAIL = 17,

		TUTORIAL_1_HEADPHONES = 18,
		TUTORIAL_1_PHONE	= 19,
		TUTORIAL_BLAST_SHIELD = 20,
		
		TUTORIAL_1			= 21,
		TUTORIAL_2			= 22,
		TUTORIAL_3			= 23,
		TUTORIAL_4			= 24,
		TUTORIAL_5			= 25,
		TUTORIAL_6			= 26,
		TUTORIAL_7			= 27,
		TUTORIAL_8			= 28,		
		TUTORIAL_PASS		= 29,
		TUTORIAL_FAIL		= 30,
			
		WELCOME				= 31,
		WELCOME_BACK		=	32,	
			
		PHASE_2_TRANSITION 	= 33,
		PHASE_3_TRANSITION 	= 34,
		PHASE_4_TRANSITION 	= 35,

		GAME_COMPLETE		= 36		

	}
	
	/// <summary>
	/// The semicolon after this enum body is allowed in C# and has no effect.
	/// </summary>
	public enum UI_TYPE
	{
		IMAGE,
		TEXT,
		BUTTON
	};
}
