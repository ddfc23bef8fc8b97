using System;
using System.Collections;
using Xunit;

namespace Sudoku.Tests
{
	public class RuleTests
	{
		// A puzzle with one solution, and that solution.
		internal const string Puzzle = "53..7....6..195....98....6.8...6...34..8.3..17...2...6.6....28....419..5....8..79";
		internal const string Solved = "534678912672195348198342567859761423426853791713924856961537284287419635345286179";

		internal static SudokuBoard Load(SudokuBoard board, string cells)
		{
			for(int i=0; i<81; i++)
				board.SetValue(i/9, i%9, cells[i]=='.' ? -1 : cells[i]-'1');
			return board;
		}

		internal static string Show(SudokuBoard board)
		{
			string cells = "";
			for(int i=0; i<81; i++)
				cells += board.GetValue(i/9, i%9)==-1 ? "." : (board.GetValue(i/9, i%9)+1).ToString();
			return cells;
		}

		[Fact]
		public void CheckPositionRejectsTheRowColumnBlockAndAFilledCell()
		{
			SudokuBoard board = new SudokuBoard(9);
			board.SetValue(4, 4, 6);
			Assert.False(board.CheckPosition(4, 0, 6));
			Assert.False(board.CheckPosition(0, 4, 6));
			Assert.False(board.CheckPosition(3, 5, 6));
			Assert.False(board.CheckPosition(4, 4, 2));
			Assert.True(board.CheckPosition(0, 0, 6));
			Assert.True(board.CheckPosition(4, 0, 2));
		}

		[Fact]
		public void OnlyPossiblePositionHoldsWhenTheRowColumnOrBlockHasNoOtherPlace()
		{
			Assert.False(new SudokuBoard(9).OnlyPossiblePosition(0, 0, 0));

			// Row 0 has no other place for value 0.
			SudokuBoard board = new SudokuBoard(9);
			board.SetValue(3, 1, 0);
			board.SetValue(6, 2, 0);
			board.SetValue(1, 3, 0);
			board.SetValue(2, 6, 0);
			Assert.True(board.OnlyPossiblePosition(0, 0, 0));

			Assert.True(ColumnOnlyBoard().OnlyPossiblePosition(0, 0, 0));

			// The top-left block has no other empty cell; row 0 and column 0 are open.
			board = new SudokuBoard(9);
			for(int i=1; i<9; i++)
				board.SetValue(i/3, i%3, i);
			Assert.True(board.OnlyPossiblePosition(0, 0, 0));
		}

		/// <summary>
		/// Column 0 has no place but 0,0 for value 0, while row 0 and the block still have 0,2.
		/// </summary>
		internal static SudokuBoard ColumnOnlyBoard()
		{
			SudokuBoard board = new SudokuBoard(9);
			board.SetValue(1, 3, 0);
			board.SetValue(2, 6, 0);
			board.SetValue(3, 1, 0);
			board.SetValue(6, 1, 0);
			return board;
		}

		[Fact]
		public void FindSolutionFailsAndEmptiesTheCellsWhenEntriesHaveNoSolution()
		{
			// A 1 at 0,2 leaves two cells of row 0 with the same single value; a 2 there leaves
			// 0,8 with no value at all.
			foreach(string entries in new string[] { "531", "532" })
			{
				string puzzle = entries + Puzzle.Substring(3);
				SudokuBoard board = Load(new SudokuBoard(9), puzzle);
				int search_depth;
				Assert.False(new Solver(board).FindSolution(out search_depth));
				Assert.Equal(puzzle, Show(board));
			}
		}

		[Fact]
		public void CheckUniqueSolutionIsFalseForTwoSolutionsAndRestoresTheBoard()
		{
			// 1 and 3 can swap at rows 3, 4 and columns 5, 8.
			char[] cells = Solved.ToCharArray();
			cells[3*9+5] = cells[3*9+8] = cells[4*9+5] = cells[4*9+8] = '.';
			string puzzle = new string(cells);
			SudokuBoard board = Load(new SudokuBoard(9), puzzle);
			Assert.False(new Solver(board).CheckUniqueSolution());
			Assert.Equal(puzzle, Show(board));
		}

		[Fact]
		public void BoardSizeThatIsNotASquareThrows()
		{
			Assert.Throws<ArgumentException>(() => new SudokuBoard(8));
		}
	}
}
