/*
 * Prints the view, then runs each input line and reprints it until quit or the end of input.
 */
using System;
using System.Linq;
using UnityEngine;
using ZenreNix.ZigZag.Example;

var game = new Game(args.Contains("--open"));
Console.WriteLine(game.Render());
string line;
while ((line = Console.ReadLine()) != null && game.Run(line))
{
    Console.WriteLine(game.Render());
}

Engine.Quit();
