/*
 * Declares one callback that takes an action name, its data and a sender.
 */
namespace PrivetorLab.Core
{
	public interface IActionHandler
	{
		void handleAction(string action, object data, object sender);
	}
}
