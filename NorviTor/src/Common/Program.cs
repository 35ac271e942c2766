using System;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using NorviTor.Classes;
using NorviTor.Controls;
using Common.Classes;

namespace Common
{
	static class Program
	{
		[STAThread]
		static void Main()
		{
			GlobalCommandsHandler commands = new GlobalCommandsHandler();
			DataGridHelper dataGridHelper = new DataGridHelper();
			AppSession session = new AppSession(commands, dataGridHelper);

			using (new WaitCursor())
			{
				// Init runs before the session is handed back to the command handler and grid
				// helper, so neither may reach it through those properties during Init.
				session.Init();
				commands.AppSession = session;
				commands.FormsManager = session.FormsManager;
				dataGridHelper.AppSession = session;
			}

			// The log handler is hooked only after Init, so an exception thrown during Init is not
			// written through DbHelper.
			AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(
			   delegate(object sender, UnhandledExceptionEventArgs e)
			   {
				   Exception ex = e.ExceptionObject as Exception;
				   if (ex != null)
				   {
					   session.DbHelper.WriteLog(ex.ToString());
				   }
			   });

			// Mono's message loop catches an exception thrown from a control's event and leaves
			// the loop; thrown on, it reaches the handlers above and ends the program.
			Application.ThreadException += delegate(object sender, System.Threading.ThreadExceptionEventArgs e)
			{
				ExceptionDispatchInfo.Capture(e.Exception).Throw();
			};

			Application.Run(session.GlobalCommands.GetMainForm());
			// Grid settings are saved only after Run returns normally; an unhandled exception
			// skips this.
			dataGridHelper.SaveGridSettings();

			StopwatchHelper.SaveToFile();
		}
	}
}
