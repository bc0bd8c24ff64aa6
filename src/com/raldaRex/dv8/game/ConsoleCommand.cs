/*
 * Builds a tree of named console commands, each with a handler and a rich-text help string.
 * Evaluate consumes leading tokens while they match child names. The node it reaches then parses
 * the remaining tokens into flag/value pairs and calls its handler.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using com.raldaRex.dv8.util;

namespace com.raldaRex.dv8.game {

public delegate void CommandHandler(ConsoleCommand cmd, CommandArgs args);

public class ConsoleCommand {
	
	public Dictionary<string, ConsoleCommand> subCmds;
	public CommandHandler handler;
	public string helpString;
	public string name;

	public ConsoleCommand(string cmd) {
		helpString = string.Empty;
		subCmds = new Dictionary<string, ConsoleCommand>();
		name = cmd;
	}
	
	/// <summary>
	/// A child with the same name is replaced, and the new child is returned so its own subcommands
	/// can be chained.
	/// </summary>
	public ConsoleCommand Add(string name, CommandHandler handler) {
		var subCmd = new ConsoleCommand(name);
		subCmd.handler = handler;
		subCmds[name] = subCmd;
		return subCmd;
	}

	/// <summary>
	/// Parameters are joined with spaces on one line, while AddHelpLine joins lines with newlines.
	/// </summary>
	public void AddParameter(string param, string name, Color? color=null) {
		if(color == null) {
			color = ExtraColors.LightGreen;
		}
		string hexColor = GameUtil.ColorToHex((Color)color, false);
		string help = "<color=#" + hexColor + ">" + param + "</color> <" + name + ">";
		if(string.IsNullOrEmpty(helpString)) {
			helpString = help;
		} else {
			helpString = helpString + " " + help;
		}
	}
	
	public void AddHelpLine(string help, Color? color=null) {
		if(color == null) {
			color = ExtraColors.LightGray;
		}
		string hexColor = GameUtil.ColorToHex((Color)color, false);
		string line = "<color=#" + hexColor + ">" + help + "</color>";
		if(string.IsNullOrEmpty(helpString)) {
			helpString = line;
		} else {
				helpString = helpString + "\n" + line;
			}
	}
	
	public void PrintHelp() {
		string help = "<color=#888888>" + name + "</color>";
		if(!string.IsNullOrEmpty(helpString)) {
			help = help + " " + helpString;
		}
		GameManager.UI.ConsoleLog(ConsoleLogType.LOG, help);
	}
	
	/// <summary>
	/// Tokens before the first flag are ignored, and every leading dash is stripped from a flag.
	/// For example, ["x", "-a", "1", "2", "--b"] gives a="1 2" and b="". A repeated flag keeps its
	/// last value.
	/// </summary>
	public void Execute(List<string> splitList) {
		var argsDict = new Dictionary<string, string>();

		if(splitList.Count > 0) {
			string arg = string.Empty;
			string argVal = string.Empty;

			char[] doubleDash = "--".ToCharArray();
			char[] singleDash = "-".ToCharArray();
			foreach(string str in splitList) {
				// arg
				if(str.StartsWith("--") || str.StartsWith("-")) {
					// store last
					if(!string.IsNullOrEmpty(arg)) {
						argsDict[arg] = argVal;
					}
					// start new
					arg = str.TrimStart(doubleDash).TrimStart(singleDash);
					argVal = string.Empty;
				} else if(!string.IsNullOrEmpty(arg)) {
					// first val
					if(string.IsNullOrEmpty(argVal)) {
						argVal = str;
					// values section
					} else {
						argVal = argVal + " " + str;
					}
				}
			}
			// Flushes the final flag, which no following flag stored.
			if(!string.IsNullOrEmpty(arg)) {
				argsDict[arg] = argVal;
			}
		}

		// execute!
		handler(this, new CommandArgs(argsDict));
	}
	
	/// <summary>
	/// Removes matched tokens from the caller's list. For example, ["spawn", "-n", "3"] on a root
	/// with a "spawn" child runs spawn's handler with n=3.
	/// </summary>
	public void Evaluate(List<string> splitList) {
		// leaf node
		if(splitList.Count == 0) {
			Execute(splitList);
			return;
		}
		
		// does the first element of the list match a sub command key we have?
		string head = splitList[0];
		if(subCmds.ContainsKey(head)) {
			splitList.RemoveAt(0);
			subCmds[head].Evaluate(splitList);
		} else {
			Execute(splitList);
		}
	}
	
}

}
