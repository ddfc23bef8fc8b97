/*
 * Records one empty cell's row and column, the values that may still go there, and a cursor that
 * walks those values one at a time and can be rewound. Comparison is by number of values, so
 * sorting a list of these puts cells with the fewest choices first.
 */
using System;
using System.Collections;

namespace Sudoku
{
	internal class Candidate : IComparable
	{
		private int row_m;
		private int col_m;
		private ArrayList candidates_m;
		//moving pointer to the current position
		private int pos_m;

		public Candidate(int r, int c)
		{
			row_m = r;
			col_m = c;
			candidates_m = new ArrayList();
			pos_m = -1;
		}

		public int NumCandidates()
		{
			return candidates_m.Count;
		}

		public void AddCandidate(int val)
		{
			candidates_m.Add(val);
		}

		//reset the enumerator
		public void Reset()
		{
			pos_m = -1;
		}

		//go through the next candidate
		public bool GetNextCandidate(out int val)
		{
			// The cursor starts at -1, so the first call yields the value at index 0; past the
			// last value it stays put and yields -1.
			if(pos_m<NumCandidates()-1)
			{
				pos_m++;
				val = (int)candidates_m[pos_m];
				return true;
			}
			else
			{
				val = -1;
				return false;
			}
		}
		public bool GetCurrentCandidate(out int val)
		{
			if(pos_m>=0)
			{
				val = (int)candidates_m[pos_m];
				return true;
			}
			else
			{
				val = -1;
				return false;
			}
		}

		public int Row
		{
			get
			{
				return row_m;
			}
		}
		public int Col
		{
			get
			{
				return col_m;
			}
		}

		public int CompareTo(Object obj)
		{
			if(obj is Candidate)
			{
				Candidate comp = (Candidate) obj;
				return candidates_m.Count - comp.NumCandidates();
			}
			throw new ArgumentException("object is not a Candidate");
		}

	}
}
