using System;
using System.Windows.Forms;

namespace Sudoku
{
	static class Program
	{
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main()
		{
			Application.EnableVisualStyles();
			// Runs the main window on this thread until it closes.
			Application.Run(new SudokuForm());
		}
	}
}
