using System;
using System.Collections;


namespace Sudoku
{
	/// <summary>
	/// Solves a SudokuBoard in place by backtracking over the empty cells, ordered by how few
	/// values they allow.
	/// </summary>
	internal class Solver
	{
		private SudokuBoard board_m;
		private int size_m;

		public Solver(SudokuBoard board)
		{
			board_m = board;
			size_m = board_m.BoardSize;
		}

		/// <summary>
		/// Lists each empty cell with at least one legal value. Filled cells and cells with no
		/// legal value are left out.
		/// </summary>
		public void GenerateCandidates(ArrayList candidates)
		{
			candidates.Clear();
			for(int i=0; i<size_m; i++)
			{
				for(int j=0; j<size_m; j++)
				{
					Candidate candidate = new Candidate(i, j);
					for(int v=0; v<size_m; v++)
					{
						if(board_m.GetValue(i, j)==-1 && board_m.CheckPosition(i, j, v))
							candidate.AddCandidate(v);
					}
					if(candidate.NumCandidates()>0)
						candidates.Add(candidate);
				}
			}

			// this does a simple-minded approach at pruning some obvious errors
			for(int i=0; i<candidates.Count; i++)
			{
				Candidate candidate = (Candidate)candidates[i];
				int val;
				// If a value can go in only one place in its row, column or block, that cell's
				// list is cut down to just this value.
				while(candidate.GetNextCandidate(out val))
				{
					if(board_m.OnlyPossiblePosition(candidate.Row, candidate.Col, val))
					{
						Candidate new_candidate = new Candidate(candidate.Row, candidate.Col);
						new_candidate.AddCandidate(val);
						candidates[i] = new_candidate;
						break;
					}
				}
				candidate.Reset();
			}


			// sorted them so porrly perform better at the first search
			candidates.Sort();
		}

		/// <summary>
		/// Returns true only when exactly one solution exists. Afterwards every cell that was empty
		/// on entry is emptied again.
		/// </summary>
		public bool CheckUniqueSolution()
		{

			ArrayList candidates = new ArrayList();

			GenerateCandidates(candidates);
			int dummy;
			bool found = InternalFindSolution(false, out dummy);

			//restore back the board
			for(int i=0; i<candidates.Count; i++)
			{
				Candidate candidate = (Candidate) candidates[i];
				board_m.SetValue(candidate.Row, candidate.Col, -1);
			}

			return found;
		}


		/// <summary>
		/// Returns true with the board filled. On failure, cells that were empty on entry are
		/// emptied again, including cells filled by the single-candidate pass.
		/// </summary>
		public bool FindSolution(out int search_depth)
		{
			ArrayList candidates = new ArrayList();
			GenerateCandidates(candidates);
			if( InternalFindSolution(true, out search_depth) == false)
			{
				for(int i=0; i<candidates.Count; i++)
				{
					Candidate candidate = (Candidate) candidates[i];
					board_m.SetValue(candidate.Row, candidate.Col, -1);
				}
				return false;
			}
			return true;
		}

		private bool InternalFindSolution(bool find_first_only, out int search_depth)
		{
			ArrayList candidates = new ArrayList();
			GenerateCandidates(candidates);
			search_depth = 0;


			//first find and fill in all candidates guaranteed to succeed (with only one possibility)
			while(candidates.Count>0 && ((Candidate)candidates[0]).NumCandidates()==1)
			{
				//fill them all up first
				int i;
				for(i=0; i<candidates.Count && ((Candidate)candidates[i]).NumCandidates()==1; i++)
				{
					Candidate candidate = (Candidate) candidates[i];
					int val;
					candidate.GetNextCandidate(out val);
					// Two cells left with the same single value mean there is no solution. The
					// second is not filled, and the checks below find the dead end.
					if(board_m.CheckPosition(candidate.Row, candidate.Col, val))
						board_m.SetValue(candidate.Row, candidate.Col, val);
				}

				GenerateCandidates(candidates);
			}

			// GenerateCandidates leaves out an empty cell that takes no value, so any empty cell
			// missing from the list means there is no solution.
			int empty_cells = 0;
			for(int r=0; r<size_m; r++)
			{
				for(int c=0; c<size_m; c++)
				{
					if(board_m.GetValue(r, c)==-1)
						empty_cells++;
				}
			}
			if(empty_cells!=candidates.Count)
				return false;

			int pos = 0;
			int num_solutions = 0;
			bool result = true;
			while(pos<candidates.Count)
			{
				Candidate candidate_space = (Candidate)candidates[pos];
				// The cell is emptied first because CheckPosition rejects any cell that already
				// holds a value.
				board_m.SetValue(candidate_space.Row, candidate_space.Col, -1);
				int val;
				bool found = false;
				while(found==false && candidate_space.GetNextCandidate(out val))
				{
					if(board_m.CheckPosition(candidate_space.Row, candidate_space.Col, val))
					{
						board_m.SetValue(candidate_space.Row, candidate_space.Col, val);
						found = true;
						// search_depth counts how many values were placed during the search, not
						// how deep the search went.
						search_depth++;
					}
				}

				if(found)
				{
					pos++;
					if(pos>=candidates.Count)
					{
						if(find_first_only)
						{
							result = true;
							break;
						}
						else
						{
							num_solutions++;
							if(num_solutions>1)
							{
								result = false;
								break;
							}
							else
							{
								// When counting solutions, the last cell is revisited so the
								// search keeps going and looks for a second solution.
								pos--;
								continue;
							}
						}
					}
				}
				if(found==false)
				{
					candidate_space.Reset();
					// Nothing fits here, so the search steps back to the previous cell, which
					// moves on to its next value.
					pos--;		//backtrace
					if(pos<0)
					{
						if(num_solutions==0)
						{
							result = false;
							break;
						}
						else
						{
							result = true;
							break;
						}
					}
				}
			}
			return result;
		}
	}
}
