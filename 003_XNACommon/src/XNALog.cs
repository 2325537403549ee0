/*
 * Static logging calls. Init takes a title and returns early once the shared flag is set.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;




namespace XNACommon
{
	public class XNALog
	{
		private static bool inited = false ;





		public static void Init()
		{
			// Passes a fixed default title to the string overload.
			XNALog.Init("IxmeNia");
		}
		
		
		
		
		public static void Init(string title)
		{
			if (inited) return;
	
		}
		
		

		public static void debug()
		{
		}
		
		
		

		public static void debug(string output)
		{
		}





		public static void Close()
		{
		}


	}

}
