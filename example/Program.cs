using UnityEngine;
using System;
using System.Collections.Concurrent;
using System.Threading;

/// <summary>
/// The host: builds the scene (iTween's sample scene with the argument sample), runs it at 60
/// frames a second and carries out the commands typed on standard input until quit or the end of
/// input.
/// </summary>
public static class Program {
	public static void Main(string[] args) {
		BlockingCollection<string> lines = new BlockingCollection<string>();
		Thread reader = new Thread(() => {
			string line;
			while((line = Console.ReadLine()) != null) {
				lines.Add(line);
			}
			lines.CompleteAdding();
		});
		reader.IsBackground = true;
		reader.Start();

		Console.WriteLine("Commands: " + Player.help);
		if(args.Length > 0 && args[0] == "sample") {
			Scene.buildSample();
		} else {
			Scene.build();
		}
		Player player = new Player { paced = true };
		// The scene's Awake and Start run before the player can touch anything.
		player.frame();
		while(!EngineHost.quitRequested && !lines.IsCompleted) {
			if(lines.TryTake(out string line)) {
				Console.WriteLine("> " + line);
				player.run(line);
			} else {
				player.frame();
			}
		}
		EngineHost.quit();
	}
}
