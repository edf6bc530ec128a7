using TelmeLor.Framework;

namespace TelmeLor.Complementary
{
	/// <summary>
	/// Thin wrappers that turn game-level buttons into physical UniButtonCode buttons through
	/// GameButtonMap, then ask UniInput. Overloads without controllerNum leave the controller
	/// choice to UniInput.
	/// </summary>
	public static class GameButtonInput
	{
		public static bool GetButton(AbstractButtonCode abstractButtonCode)
		{
			return UniInput.GetButton(GameButtonMap.Translate(abstractButtonCode));
		}

		public static bool GetButton(int controllerNum, AbstractButtonCode abstractButtonCode)
		{
			return UniInput.GetButton(controllerNum, GameButtonMap.Translate(abstractButtonCode));
		}

		/// <summary>
		/// Determines whether any of the buttons provided is held down.
		/// </summary>
		/// <returns><c>true</c>, if button was held down, <c>false</c> otherwise.</returns>
		/// <param name="abstractButtonCode1">Button 1.</param>
		/// <param name="abstractButtonCode2">Button 2.</param>
		public static bool GetButton(AbstractButtonCode abstractButtonCode1, AbstractButtonCode abstractButtonCode2)
		{
			TelmeLor.Framework.UniButtonCode uniButtonCode1 = GameButtonMap.Translate(abstractButtonCode1);
			TelmeLor.Framework.UniButtonCode uniButtonCode2 = GameButtonMap.Translate(abstractButtonCode2);
			return UniInput.GetButton(uniButtonCode1, uniButtonCode2);
		}

		public static bool GetButton(int controllerNum, AbstractButtonCode abstractButtonCode1, AbstractButtonCode abstractButtonCode2)
		{
			TelmeLor.Framework.UniButtonCode uniButtonCode1 = GameButtonMap.Translate(abstractButtonCode1);
			TelmeLor.Framework.UniButtonCode uniButtonCode2 = GameButtonMap.Translate(abstractButtonCode2);
			return UniInput.GetButton(controllerNum, uniButtonCode1, uniButtonCode2);
		}

		public static bool GetButton(params AbstractButtonCode[] abstractButtonCodes)
		{
			return UniInput.GetButton(GameButtonMap.Translate(abstractButtonCodes));
		}

		public static bool GetButton(int controllerNum, params AbstractButtonCode[] abstractButtonCodes)
		{
			return UniInput.GetButton(controllerNum, GameButtonMap.Translate(abstractButtonCodes));
		}

		public static bool GetButtonDown(AbstractButtonCode abstractButtonCode)
		{
			return UniInput.GetButtonDown(GameButtonMap.Translate(abstractButtonCode));
		}

		public static bool GetButtonDown(int controllerNum, AbstractButtonCode abstractButtonCode)
		{
			return UniInput.GetButtonDown(controllerNum, GameButtonMap.Translate(abstractButtonCode));
		}

		/// <summary>
		/// Determines whether any of the buttons provided was pressed down.
		/// </summary>
		/// <returns><c>true</c>, if button was pressed down, <c>false</c> otherwise.</returns>
		/// <param name="abstractButtonCode1">Button 1.</param>
		/// <param name="abstractButtonCode2">Button 2.</param>
		public static bool GetButtonDown(AbstractButtonCode abstractButtonCode1, AbstractButtonCode abstractButtonCode2)
		{
			TelmeLor.Framework.UniButtonCode uniButtonCode1 = GameButtonMap.Translate(abstractButtonCode1);
			TelmeLor.Framework.UniButtonCode uniButtonCode2 = GameButtonMap.Translate(abstractButtonCode2);
			return UniInput.GetButtonDown(uniButtonCode1, uniButtonCode2);
		}

		public static bool GetButtonDown(int controllerNum, AbstractButtonCode abstractButtonCode1, AbstractButtonCode abstractButtonCode2)
		{
			TelmeLor.Framework.UniButtonCode uniButtonCode1 = GameButtonMap.Translate(abstractButtonCode1);
			TelmeLor.Framework.UniButtonCode uniButtonCode2 = GameButtonMap.Translate(abstractButtonCode2);
			return UniInput.GetButtonDown(controllerNum, uniButtonCode1, uniButtonCode2);
		}

		public static bool GetButtonDown(params AbstractButtonCode[] abstractButtonCodes)
		{
			return UniInput.GetButtonDown(GameButtonMap.Translate(abstractButtonCodes));
		}

		/// <summary>
		/// Determines whether all the buttons provided were pressed down.
		/// </summary>
		/// <returns><c>true</c>, if button down was gotten, <c>false</c> otherwise.</returns>
		/// <param name="abstractButtonCodes">Abstract button codes.</param>
		public static bool GetButtonDown(int controllerNum, params AbstractButtonCode[] abstractButtonCodes)
		{
			return UniInput.GetButtonDown(controllerNum, GameButtonMap.Translate(abstractButtonCodes));
		}

		public static bool GetButtonUp(AbstractButtonCode abstractButtonCode)
		{
			return UniInput.GetButtonUp(GameButtonMap.Translate(abstractButtonCode));
		}

		public static bool GetButtonUp(int controllerNum, AbstractButtonCode abstractButtonCode)
		{
			return UniInput.GetButtonUp(controllerNum, GameButtonMap.Translate(abstractButtonCode));
		}

		/// <summary>
		/// Determines whether any of the buttons provided was released.
		/// </summary>
		/// <returns><c>true</c>, if button was released, <c>false</c> otherwise.</returns>
		/// <param name="abstractButtonCode1">Button 1.</param>
		/// <param name="abstractButtonCode2">Button 2.</param>
		public static bool GetButtonUp(AbstractButtonCode abstractButtonCode1, AbstractButtonCode abstractButtonCode2)
		{
			TelmeLor.Framework.UniButtonCode uniButtonCode1 = GameButtonMap.Translate(abstractButtonCode1);
			TelmeLor.Framework.UniButtonCode uniButtonCode2 = GameButtonMap.Translate(abstractButtonCode2);
			return UniInput.GetButtonUp(uniButtonCode1, uniButtonCode2);
		}

		public static bool GetButtonUp(int controllerNum, AbstractButtonCode abstractButtonCode1, AbstractButtonCode abstractButtonCode2)
		{
			TelmeLor.Framework.UniButtonCode uniButtonCode1 = GameButtonMap.Translate(abstractButtonCode1);
			TelmeLor.Framework.UniButtonCode uniButtonCode2 = GameButtonMap.Translate(abstractButtonCode2);
			return UniInput.GetButtonUp(controllerNum, uniButtonCode1, uniButtonCode2);
		}

		/// <summary>
		/// Determines whether any of the buttons provided was released.
		/// </summary>
		/// <returns><c>true</c>, if button up was gotten, <c>false</c> otherwise.</returns>
		/// <param name="abstractButtonCodes">Abstract button codes.</param>
		public static bool GetButtonUp(params AbstractButtonCode[] abstractButtonCodes)
		{
			return UniInput.GetButtonUp(GameButtonMap.Translate(abstractButtonCodes));
		}

		public static bool GetButtonUp(int controllerNum, params AbstractButtonCode[] abstractButtonCodes)
		{
			return UniInput.GetButtonUp(controllerNum, GameButtonMap.Translate(abstractButtonCodes));
		}

		public static bool GetButtonAny(AbstractButtonCode abstractButtonCode)
		{
			return UniInput.GetButtonAny(GameButtonMap.Translate(abstractButtonCode));
		}

		public static bool GetButtonAny(int controllerNum, AbstractButtonCode abstractButtonCode)
		{
			return UniInput.GetButtonAny(controllerNum, GameButtonMap.Translate(abstractButtonCode));
		}

		/// <summary>
		/// Determines whether any of the buttons provided is held.
		/// </summary>
		/// <returns><c>true</c>, if button any was gotten, <c>false</c> otherwise.</returns>
		/// <param name="abstractButtonCode1">Button 1.</param>
		/// <param name="abstractButtonCode2">Button 2.</param>
		public static bool GetButtonAny(AbstractButtonCode abstractButtonCode1, AbstractButtonCode abstractButtonCode2)
		{
			TelmeLor.Framework.UniButtonCode uniButtonCode1 = GameButtonMap.Translate(abstractButtonCode1);
			TelmeLor.Framework.UniButtonCode uniButtonCode2 = GameButtonMap.Translate(abstractButtonCode2);
			return UniInput.GetButtonAny(uniButtonCode1, uniButtonCode2);
		}

		public static bool GetButtonAny(int controllerNum, AbstractButtonCode abstractButtonCode1, AbstractButtonCode abstractButtonCode2)
		{
			TelmeLor.Framework.UniButtonCode uniButtonCode1 = GameButtonMap.Translate(abstractButtonCode1);
			TelmeLor.Framework.UniButtonCode uniButtonCode2 = GameButtonMap.Translate(abstractButtonCode2);
			return UniInput.GetButtonAny(controllerNum, uniButtonCode1, uniButtonCode2);
		}

		/// <summary>
		/// Determines whether any of the buttons provided is held.
		/// </summary>
		/// <returns><c>true</c>, if button any was gotten, <c>false</c> otherwise.</returns>
		/// <param name="abstractButtonCodes">Abstract button codes.</param>
		public static bool GetButtonAny(params AbstractButtonCode[] abstractButtonCodes)
		{
			return UniInput.GetButtonAny(GameButtonMap.Translate(abstractButtonCodes));
		}

		public static bool GetButtonAny(int controllerNum, params AbstractButtonCode[] abstractButtonCodes)
		{
			return UniInput.GetButtonAny(controllerNum, GameButtonMap.Translate(abstractButtonCodes));
		}

		public static bool GetButtonDownAny(AbstractButtonCode abstractButtonCode)
		{
			return UniInput.GetButtonDownAny(GameButtonMap.Translate(abstractButtonCode));
		}

		public static bool GetButtonDownAny(int controllerNum, AbstractButtonCode abstractButtonCode)
		{
			return UniInput.GetButtonDownAny(controllerNum, GameButtonMap.Translate(abstractButtonCode));
		}

		/// <summary>
		/// Determines whether any of the buttons provided was pressed down.
		/// </summary>
		/// <returns><c>true</c>, if button down any was gotten, <c>false</c> otherwise.</returns>
		/// <param name="abstractButtonCode1">Button 1.</param>
		/// <param name="abstractButtonCode2">Button 2.</param>
		public static bool GetButtonDownAny(AbstractButtonCode abstractButtonCode1, AbstractButtonCode abstractButtonCode2)
		{
			TelmeLor.Framework.UniButtonCode uniButtonCode1 = GameButtonMap.Translate(abstractButtonCode1);
			TelmeLor.Framework.UniButtonCode uniButtonCode2 = GameButtonMap.Translate(abstractButtonCode2);
			return UniInput.GetButtonDownAny(uniButtonCode1, uniButtonCode2);
		}

		public static bool GetButtonDownAny(int controllerNum, AbstractButtonCode abstractButtonCode1, AbstractButtonCode abstractButtonCode2)
		{
			TelmeLor.Framework.UniButtonCode uniButtonCode1 = GameButtonMap.Translate(abstractButtonCode1);
			TelmeLor.Framework.UniButtonCode uniButtonCode2 = GameButtonMap.Translate(abstractButtonCode2);
			return UniInput.GetButtonDownAny(controllerNum, uniButtonCode1, uniButtonCode2);
		}

		/// <summary>
		/// Determines whether any of the provided buttons is pressed down.
		/// </summary>
		/// <returns><c>true</c>, if button down any was gotten, <c>false</c> otherwise.</returns>
		/// <param name="abstractButtonCodes">Abstract button codes.</param>
		public static bool GetButtonDownAny(params AbstractButtonCode[] abstractButtonCodes)
		{
			return UniInput.GetButtonDownAny(GameButtonMap.Translate(abstractButtonCodes));
		}

		public static bool GetButtonDownAny(int controllerNum, params AbstractButtonCode[] abstractButtonCodes)
		{
			return UniInput.GetButtonDownAny(controllerNum, GameButtonMap.Translate(abstractButtonCodes));
		}

		public static bool GetButtonUpAny(AbstractButtonCode abstractButtonCode)
		{
			return UniInput.GetButtonUpAny(GameButtonMap.Translate(abstractButtonCode));
		}

		public static bool GetButtonUpAny(int controllerNum, AbstractButtonCode abstractButtonCode)
		{
			return UniInput.GetButtonUpAny(controllerNum, GameButtonMap.Translate(abstractButtonCode));
		}

		/// <summary>
		/// Determines whether any of the buttons provided was released.
		/// </summary>
		/// <returns><c>true</c>, if button up any was gotten, <c>false</c> otherwise.</returns>
		/// <param name="abstractButtonCode1">Button 1.</param>
		/// <param name="abstractButtonCode2">Button 2.</param>
		public static bool GetButtonUpAny(AbstractButtonCode abstractButtonCode1, AbstractButtonCode abstractButtonCode2)
		{
			TelmeLor.Framework.UniButtonCode uniButtonCode1 = GameButtonMap.Translate(abstractButtonCode1);
			TelmeLor.Framework.UniButtonCode uniButtonCode2 = GameButtonMap.Translate(abstractButtonCode2);
			return UniInput.GetButtonUpAny(uniButtonCode1, uniButtonCode2);
		}

		public static bool GetButtonUpAny(int controllerNum, AbstractButtonCode abstractButtonCode1, AbstractButtonCode abstractButtonCode2)
		{
			TelmeLor.Framework.UniButtonCode uniButtonCode1 = GameButtonMap.Translate(abstractButtonCode1);
			TelmeLor.Framework.UniButtonCode uniButtonCode2 = GameButtonMap.Translate(abstractButtonCode2);
			return UniInput.GetButtonUpAny(controllerNum, uniButtonCode1, uniButtonCode2);
		}

		/// <summary>
		/// Determines whether any of the buttons provided was released.
		/// </summary>
		/// <returns><c>true</c>, if button up any was gotten, <c>false</c> otherwise.</returns>
		/// <param name="abstractButtonCodes">Abstract button codes.</param>
		public static bool GetButtonUpAny(params AbstractButtonCode[] abstractButtonCodes)
		{
			return UniInput.GetButtonUpAny(GameButtonMap.Translate(abstractButtonCodes));
		}

		public static bool GetButtonUpAny(int controllerNum, params AbstractButtonCode[] abstractButtonCodes)
		{
			return UniInput.GetButtonUpAny(controllerNum, GameButtonMap.Translate(abstractButtonCodes));
		}
	}

	/// <summary>
	/// Every abstract code must be assigned in the static constructor. An unassigned entry keeps
	/// the enum default and reads that physical button instead.
	/// </summary>
	public static class GameButtonMap
	{
		public static TelmeLor.Framework.UniButtonCode[] controlMap;
		static GameButtonMap()
		{
			// The array is sized by the number of enum values and indexed by value, so this
			// assumes AbstractButtonCode values run from 0 with no gaps. A larger value would
			// throw IndexOutOfRangeException in Translate.
			controlMap = new TelmeLor.Framework.UniButtonCode[(int)System.Enum.GetValues(typeof(AbstractButtonCode)).Length];
			// Pause and Start share the same physical button, so one press satisfies both actions
			// in the same frame.
			controlMap[(int)AbstractButtonCode.Pause] = TelmeLor.Framework.UniButtonCode.Start;
			controlMap[(int)AbstractButtonCode.Start] = TelmeLor.Framework.UniButtonCode.Start;
			controlMap[(int)AbstractButtonCode.Confirm] = TelmeLor.Framework.UniButtonCode.Confirm;
			controlMap[(int)AbstractButtonCode.Cancel] = TelmeLor.Framework.UniButtonCode.Cancel;
			controlMap[(int)AbstractButtonCode.Tutorial] = TelmeLor.Framework.UniButtonCode.Select;
			controlMap[(int)AbstractButtonCode.BoostLeft] = TelmeLor.Framework.UniButtonCode.L1;
			controlMap[(int)AbstractButtonCode.BoostRight] = TelmeLor.Framework.UniButtonCode.R1;
			controlMap[(int)AbstractButtonCode.TrickLeft] = TelmeLor.Framework.UniButtonCode.L2;
			controlMap[(int)AbstractButtonCode.TrickRight] = TelmeLor.Framework.UniButtonCode.R2;
		}

		public static TelmeLor.Framework.UniButtonCode Translate(AbstractButtonCode abstractButtonCode)
		{
			return controlMap[(int)abstractButtonCode];
		}

		/// <summary>
		/// Returns a new array on every call, which allocates each frame when used in polling.
		/// </summary>
		public static TelmeLor.Framework.UniButtonCode[] Translate(params AbstractButtonCode[] abstractButtonCodes)
		{
			TelmeLor.Framework.UniButtonCode[] uniButtonCodes = new TelmeLor.Framework.UniButtonCode[abstractButtonCodes.Length];
			for (int i = 0; i < abstractButtonCodes.Length; i++)
			{
				uniButtonCodes[i] = controlMap[(int)abstractButtonCodes[i]];
			}

			return uniButtonCodes;
		}
	}
}
