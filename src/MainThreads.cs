/*
 * Stores the MainForm passed to its constructor in a private field.
 */
namespace eQSLMaster
{
	class MainThreads
	{
		private MainForm mForm;
		public MainThreads(eQSLMaster.MainForm form)
		{
			mForm = form;
		}

	}
}
