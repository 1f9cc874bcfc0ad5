/*
 * Static pass-throughs that turn BuglyAgent's exception handler on or off; instances hold no
 * state.
 */
namespace ixteria
{
	public class BuglyController
	{
		public BuglyController ()
		{
		}

		public static void EnableExceptionHandler(){
            BuglyAgent.EnableExceptionHandler();
		}
		public static void DisableExceptionHandler(){
            BuglyAgent.DisableExceptionHandler();
		}

	}


}
