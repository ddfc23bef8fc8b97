/*
 * These tests drive a real SudokuForm. They read and replace its private board_m field by
 * reflection, and they call its private event handlers directly with a null sender, so each
 * handler used must work without a sender. Every simulated action is followed by
 * Application.DoEvents, so queued window messages are handled before the test reads the board or
 * the controls. Board state is read and written as 81-character strings through the RuleTests
 * helpers, where '.' is an empty cell and digits are one above the stored value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Sudoku.Tests
{
	/// <summary>
	/// Drives a real SudokuForm (under Xvfb where there is no display). All window tests stay in
	/// this one class so that they run one after another.
	/// </summary>
	public class FormTests : IDisposable
	{
		/// <summary>
		/// xUnit builds a new class instance for each test, so each test gets its own form, shown
		/// in the constructor and disposed in Dispose.
		/// </summary>
		private readonly SudokuForm form = new SudokuForm();

		public FormTests()
		{
			form.Show();
			Application.DoEvents();
		}

		public void Dispose()
		{
			form.Dispose();
		}

		private SudokuBoard Board
		{
			get { return (SudokuBoard)Member("board_m").GetValue(form); }
		}

		private Control Named(string name)
		{
			return form.Controls[name];
		}

		private FieldInfo Member(string name)
		{
			return typeof(SudokuForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
		}

		private void Handle(string handler, EventArgs e)
		{
			// Reflection's Invoke wraps anything the handler throws in a
			// TargetInvocationException.
			typeof(SudokuForm).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { null, e });
			Application.DoEvents();
		}

		private void PickCell(int row, int col)
		{
			Control display = Named("board_display");
			// (2*k+1)/18 of the size is the centre of the k-th of nine equal columns or rows. For
			// example, with a width of 360, column 3 gives 7*360/18 = 140, the middle of 120 to
			// 160.
			Handle("board_display_MouseClick", new MouseEventArgs(MouseButtons.Left, 1, (2*col+1)*display.Width/18, (2*row+1)*display.Height/18, 0));
		}

		private void Click(string button)
		{
			((Button)Named(button)).PerformClick();
			Application.DoEvents();
		}

		private void AssertPos(int row, int col)
		{
			int r, c;
			Board.GetCurrentPos(out r, out c);
			Assert.Equal(new[] { row, col }, new[] { r, c });
		}

		[Fact]
		public void StartShowsAnEmptyBoard()
		{
			Assert.Equal(new string('.', 81), RuleTests.Show(Board));
			Assert.Equal("Search depth", Named("label1").Text);
		}

		[Fact]
		public void TypingInAPickedCellSetsAndClearsIt()
		{
			TextBox numberBox = (TextBox)Named("numberBox");
			PickCell(2, 3);
			Assert.True(numberBox.Visible);
			numberBox.Text = "5";
			// The board stores values from 0, so typing 5 gives 4.
			Assert.Equal(4, Board.GetValue(2, 3));
			numberBox.Text = "0";
			Assert.Equal(-1, Board.GetValue(2, 3));
			numberBox.Text = "7";
			// Text that is not a digit empties the cell and also empties the box.
			numberBox.Text = "x";
			Assert.Equal(-1, Board.GetValue(2, 3));
			Assert.Equal("", numberBox.Text);
		}

		[Fact]
		public void ArrowKeysWrapRowsAndStopAtTheEdges()
		{
			PickCell(3, 0);
			// Moving left from the first column wraps to the last column of the row above. Moving
			// right at 8,8 or up on row 0 leaves the position unchanged.
			Handle("numberBox_KeyDown", new KeyEventArgs(Keys.Left));
			AssertPos(2, 8);
			PickCell(8, 8);
			Handle("numberBox_KeyDown", new KeyEventArgs(Keys.Right));
			AssertPos(8, 8);
			PickCell(0, 4);
			Handle("numberBox_KeyDown", new KeyEventArgs(Keys.Up));
			AssertPos(0, 4);
		}

		[Fact]
		public void SolveFillsTheBoardAndShowsTheSearchDepth()
		{
			RuleTests.Load(Board, RuleTests.Puzzle);
			Click("solveButton");
			Assert.Equal(RuleTests.Solved, RuleTests.Show(Board));
			// Forced values alone solve this puzzle, so no value is placed by the search.
			Assert.Equal("0", Named("complexityBox").Text);
		}

		[Fact]
		public void HintListsCellsByHowManyValuesTheyAllow()
		{
			SudokuBoard column_only = RuleTests.ColumnOnlyBoard();
			Member("board_m").SetValue(form, column_only);
			PickCell(0, 0);
			Click("hintButton");
			Assert.False(Named("numberBox").Visible);
			// The hint hides the number box and leaves no cell picked.
			AssertPos(-1, -1);

			// The counts that pick the circles' colours: every empty cell, fewest values first,
			// with 0,0 cut to the one value its column leaves it.
			ArrayList candidates = new ArrayList();
			new Solver(column_only).GenerateCandidates(candidates);
			// 81 cells minus the 4 that ColumnOnlyBoard fills leaves 77 empty cells.
			Assert.Equal(77, candidates.Count);
			Candidate first = (Candidate)candidates[0];
			int val;
			Assert.Equal(new[] { 0, 0, 1 }, new[] { first.Row, first.Col, first.NumCandidates() });
			Assert.True(first.GetNextCandidate(out val) && val==0);
			for(int i=1; i<candidates.Count; i++)
				Assert.True(((Candidate)candidates[i-1]).NumCandidates() <= ((Candidate)candidates[i]).NumCandidates());
		}

		[Fact]
		public void ClearEmptiesEveryCell()
		{
			RuleTests.Load(Board, RuleTests.Puzzle);
			Click("clearButton");
			Assert.Equal(new string('.', 81), RuleTests.Show(Board));
		}

		[Fact]
		public void GenerateBuildsAPuzzleWithOneSolution()
		{
			Control label = Named("label1");
			List<string> progress = new List<string>();
			// TextChanged records each progress text, because the label returns to "Search depth"
			// once generation ends.
			label.TextChanged += delegate { progress.Add(label.Text); };
			Click("generateButton");
			DateTime deadline = DateTime.Now.AddMinutes(2);
			// Events are pumped so the generation's updates to the label can be handled, up to a
			// two-minute limit.
			while(!progress.Contains("Search depth") && DateTime.Now < deadline)
				Application.DoEvents();

			Assert.Contains("Generating: 100%", progress);
			Assert.Equal("Search depth", label.Text);
			string puzzle = RuleTests.Show(Board);
			Assert.Contains(".", puzzle);
			Assert.NotEqual(new string('.', 81), puzzle);
			Assert.True(new Solver(Board).CheckUniqueSolution());
			// CheckUniqueSolution must leave the board as it found it.
			Assert.Equal(puzzle, RuleTests.Show(Board));

			// Closing the window while another generation runs stops it, so no update of it can
			// reach the closed window.
			Click("generateButton");
			form.Close();
			Assert.False(((Thread)Member("generate_thread_m").GetValue(form)).IsAlive);
		}
	}
}
