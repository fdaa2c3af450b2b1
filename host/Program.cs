using System;

/// <summary>
/// The start: loads the start scene, then reads one command a line from standard input and prints
/// the game's log and each command's answer.
/// </summary>
public static class Program {
    public static void Main() {
        Console.OutputEncoding = System.Text.Encoding.UTF8;
        Commands.Start();
        string line;
        while ((line = Console.ReadLine()) != null) {
            var answer = Commands.Run(line);
            if (answer == null) break;
            Console.WriteLine("> " + answer);
        }
    }
}
