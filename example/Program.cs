// Starts the game as the player would (the Splash scene), then runs typed commands; see README.
using System;

GameScenes.Start();
string line;
while ((line = Console.ReadLine()) != null && Host.Run(line)) { }
