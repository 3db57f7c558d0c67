using UnityEngine;

public static class Program {
	public static void Main() {
		Engine.Reset();
		Scenes.Ui();
		Engine.Run(1);
	}
}
