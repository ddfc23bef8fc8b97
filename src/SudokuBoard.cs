/*
 * Holds a square grid where -1 marks an empty cell and other entries are 0-based digits, and
 * answers whether a value may go in a cell by scanning that cell's row, column and block.
 * OnlyPossiblePosition builds on CheckPosition across a whole row, column or block. A selected row
 * and column, -1 when unset, is stored here for callers.
 */
using System;

namespace Sudoku
{
	internal class SudokuBoard
	{
		private int size_m;
		public int BoardSize
		{
			get
			{
				return size_m;
			}
		}

		private int block_size_m;
		public int BlockSize
		{
			get
			{
				return block_size_m;
			}
		}

		private int[,] board_m;
		private int current_row_m = -1;
		private int current_col_m = -1;

		public SudokuBoard(int size)
		{
			size_m = size;
			// The block side is the truncated square root: 9 gives 3, while 8 gives 2 and fails
			// the check below.
			block_size_m =(int) Math.Sqrt(size_m);

			if(block_size_m*block_size_m != size_m)
				throw new ArgumentException("Board size is not a square.");

			board_m = new int[size_m,size_m];
			for(int r=0; r<size_m; r++)
			{
				for(int c=0; c<size_m; c++)
				{
					board_m[r, c] = -1;
				}
			}
		}

		public void SetValue(int r, int c, int val)
		{
			board_m[r,c] = val;
		}

		public int GetValue(int r, int c)
		{
			return board_m[r,c];
		}

		public bool CheckPosition(int r, int c, int val)
		{
			
			// A filled cell rejects every value, including its own.
			if(board_m[r,c]!=-1)
				return false;

			for(int col=0; col<size_m; col++)
			{
				if(col!=c && board_m[r, col] == val)
					return false;
			}

			for(int row=0; row<size_m; row++)
			{
				if(row!=r && board_m[row, c] == val)
					return false;
			}

			// Rounds down to the block's top-left corner: r=5 with block side 3 gives 5/3*3 = 3.
			int start_r = r/block_size_m*block_size_m;
			int start_c = c/block_size_m*block_size_m;
			for(int row=start_r; row<start_r+block_size_m; row++)
			{
				for(int col=start_c; col<start_c+block_size_m; col++)
				{
					if(row!=r || col!=c)
					{
						if(board_m[row, col] == val)
							return false;
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Returns true when val has no other legal empty cell in the row, or else none in the
		/// column, or else none in the block; one unit with no rival place is enough.
		/// </summary>
		public bool OnlyPossiblePosition(int r, int c, int val)
		{
			bool found = false;
			for(int col=0; col<size_m; col++)
			{
				if(col!=c && CheckPosition(r, col, val))
				{
					found = true;
					break;
				}
			}
			if(found==false)
				return true;

			found = false;
			for(int row=0; row<size_m; row++)
			{
				if(row!=r && CheckPosition(row, c, val))
				{
					found = true;
					break;
				}
			}
			if(found==false)
				return true;


			int start_r = r/block_size_m*block_size_m;
			int start_c = c/block_size_m*block_size_m;
			for(int row=start_r; row<start_r+block_size_m; row++)
			{
				for(int col=start_c; col<start_c+block_size_m; col++)
				{
					if(row!=r || col!=c)
					{
						if(CheckPosition(row, col, val))
							return false;
					}
				}
			}

			return true;
		}

		public void SetCurrentPos(int row, int col)
		{
			current_row_m = row;
			current_col_m = col;
		}

		public void GetCurrentPos(out int row, out int col)
		{
			row = current_row_m;
			col = current_col_m;
		}
	}
}
