/*
 * Declares the handler signature that takes a console command together with its arguments.
 */
using UnityEngine;
using com.raldaRex.dv8.game;

namespace com.raldaRex.dv8.game {
	public delegate void CommandHandler(ConsoleCommand cmd, CommandArgs args);

}
