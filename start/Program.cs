using System;

namespace GameStart
{
	/// <summary>The start: boots the game, then runs the typed commands until end of input or quit.</summary>
	public static class Program
	{
		public static void Main()
		{
			Commands.Boot();
			string line;
			while (!UnityEngine.Application.quitRequested && (line = Console.ReadLine()) != null && line.Trim() != "quit")
			{
				Console.WriteLine("> " + line);
				Commands.Run(line);
			}
		}
	}
}
