/*
 * Command callback that receives its arguments as a string array.
 */
namespace Tin {
	public delegate void CommandHandler(string[] args);  
}
