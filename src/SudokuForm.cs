/*
 * Shows a 9x9 board in a picture box and lets the user select cells by mouse or arrow keys, type
 * digits, solve, clear, show hints and generate a new puzzle. The board object holds both the
 * values and the selected cell. The paint handler reads both and moves a small text box over the
 * selected cell to take input. Generation runs on a worker thread that builds its own board, posts
 * progress with BeginInvoke and hands the finished board over with Invoke. Digits are stored
 * 0-based and shown plus one.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;

namespace Sudoku
{
	public class SudokuForm : System.Windows.Forms.Form
	{
		/*============================UI STUFF===============================*/
		private System.Windows.Forms.Button solveButton;
		private System.Windows.Forms.TextBox complexityBox;
		private System.Windows.Forms.PictureBox board_display;

		/// <summary>
		/// The arrow-key bounds of 8 and the generator's 81 cells are written out and match this
		/// size.
		/// </summary>
		private const int size_m = 9;

		private SudokuBoard board_m;

        private Thread generate_thread_m;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.TextBox numberBox;
		private System.Windows.Forms.Button clearButton;
		private System.Windows.Forms.Button hintButton;

        private delegate void DelegeteGenerationDone(SudokuBoard board);
        /// <summary>
        /// These are built once in the constructor so the worker thread can pass them to Invoke and
        /// BeginInvoke, which run them on the form's thread.
        /// </summary>
        private DelegeteGenerationDone DelegateGenerationDone_m;
        private delegate void DelegateUpdateProgress(int percent);
		private DelegateUpdateProgress DelegateUpdateProgress_m;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button generateButton;

		public SudokuForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			board_m = new SudokuBoard(size_m);

            DelegateGenerationDone_m = new DelegeteGenerationDone(GenerationDone);
			DelegateUpdateProgress_m = new DelegateUpdateProgress(UpdateProgress);
		}

		private void board_display_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			// Integer division leaves any remainder of the width as a strip at the right and
			// bottom. The click handler uses the same division, so hits line up with the drawn
			// cells.
			int cell_width = board_display.Width/size_m;
			int cell_height = board_display.Height/size_m;

			Pen block_border_pen = new Pen(Color.FromArgb(255,0,0,0),3.0f);
			Pen normal_pen = new Pen(Color.FromArgb(255,0,0,0),1.0f);
			block_border_pen.Alignment = System.Drawing.Drawing2D.PenAlignment.Center;
			normal_pen.Alignment = System.Drawing.Drawing2D.PenAlignment.Center;
			for(int i=1; i<size_m; i++)
			{
				// Every BlockSize-th line, which is 3 and 6 on a 9 board, uses the thick pen to
				// mark block borders.
				if(i%board_m.BlockSize==0)
					e.Graphics.DrawLine(block_border_pen, i*cell_width, 0, i*cell_width, board_display.Height);
				else
					e.Graphics.DrawLine(normal_pen, i*cell_width, 0, i*cell_width, board_display.Height);
			}
			for(int i=1; i<size_m; i++)
			{
				if(i%board_m.BlockSize==0)
					e.Graphics.DrawLine(block_border_pen, 0, i*cell_height, board_display.Width, i*cell_height);
				else
					e.Graphics.DrawLine(normal_pen, 0, i*cell_height, board_display.Width, i*cell_height);
			}
			block_border_pen.Dispose();
			normal_pen.Dispose();

			FontFamily family = new FontFamily("Arial");
			Font font = null;
			// Tries pixel sizes from 50 down and keeps the first one below three quarters of a
			// cell's height. With the 420-pixel design size, a cell is 46 high, the limit is 34.5,
			// and 34 is chosen. Each rejected font is disposed before the next is made.
			for(int i=50; i>=3; i--)
			{
				if(font != null)
					font.Dispose();
				font = new Font(family, i, FontStyle.Regular, GraphicsUnit.Pixel);
				if (font.Size < cell_height*0.75)
					break;
			}

			StringFormat panel_format = new StringFormat();
			panel_format.Alignment = StringAlignment.Center;
			panel_format.LineAlignment = StringAlignment.Center;

			for(int r=0; r<size_m; r++)
			{
				for(int c=0; c<size_m; c++)
				{
					System.Drawing.RectangleF panel = new RectangleF(c*cell_width, r*cell_height, cell_width, cell_height);
					// Empty cells hold -1. Stored values are 0-based, so 0 is drawn as 1.
					if(board_m.GetValue(r,c)<0)
						e.Graphics.DrawString(" ",font,System.Drawing.Brushes.Black, panel, panel_format);
					else
						e.Graphics.DrawString((board_m.GetValue(r,c)+1).ToString(),font,System.Drawing.Brushes.Black, panel, panel_format);
				}
			}
			panel_format.Dispose();

			int current_row, current_col;
			board_m.GetCurrentPos(out current_row, out current_col);
			if(current_row!=-1 && current_col!=-1)
			{
				int x = current_col*cell_width+1;
				int y = current_row*cell_height+1;
				// Both controls are children of the form, so the cell position is shifted by the
				// picture box's location and centred vertically by the font height.
				numberBox.SetBounds(x+this.board_display.Location.X+2, y+board_display.Location.Y+(cell_height-(int)font.Size)/2, cell_width-4, (int)font.Size);
				numberBox.Font = font;
				numberBox.Enabled = true;
				numberBox.Visible = true;
				numberBox.Focus();
				if(board_m.GetValue(current_row, current_col)!=-1)
				{
					numberBox.Text = (board_m.GetValue(current_row, current_col)+1).ToString();
				}
				else
				{
					numberBox.Text = "";
				}
				numberBox.SelectionStart = 0;
				// An existing digit is selected so that typing replaces it, since the box's
				// MaxLength of 1 would otherwise refuse the new character.
				numberBox.SelectionLength = (board_m.GetValue(current_row, current_col)==-1)? 0:1;
			}
			else
			{
				numberBox.Enabled = false;
				numberBox.Visible = false;
			}
		}


		private void board_display_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			int cell_width = board_display.Width/size_m;
			int cell_height = board_display.Height/size_m;
			// A click in the leftover strip past the last full cell gives index 9, which the check
			// below ignores.
			int col = e.X/cell_width;
			int row = e.Y/cell_height;
			if(row<size_m && col<size_m)
			{
				board_m.SetCurrentPos(row, col);
				board_display.Invalidate();
			}
		}

		/// <summary>
		/// Writes the typed digit into the selected cell as a 0-based value. Empty or non-numeric
		/// text stores -1, and typing 0 also gives -1, the empty marker. The paint handler's own
		/// writes to Text also arrive here and store back the value just read.
		/// </summary>
		private void numberBox_TextChanged(object sender, System.EventArgs e)
		{
			int val = -1;
			int row, col;
			board_m.GetCurrentPos(out row, out col);
			if(row!=-1 && col!=-1)
			{
				if(numberBox.Text.Length>0)
				{
					try
					{
						val = Int32.Parse(numberBox.Text)-1;
					}
					catch(FormatException)
					{
						val = -1;
						numberBox.Text = "";
					}
				}
				board_m.SetValue(row, col, val);
			}
		}

		private void numberBox_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			int row, col;
			board_m.GetCurrentPos(out row, out col);
			if(row!=-1 && col!=-1)
			{
				// Left and Right wrap across row ends and stop at the top-left and bottom-right
				// corners. Up and Down clamp at the edges. Any other key keeps the position but
				// still repaints.
				if(e.KeyCode == Keys.Left)
				{
					col--;
					if(col<0)
					{
						row--;
						col = 8;
						if(row<0)
						{
							row = 0;
							col = 0;
						}
					}
				}
				else if(e.KeyCode == Keys.Right)
				{
					col++;
					if(col>8)
					{
						row++;
						col = 0;
						if(row>8)
						{
							row = 8;
							col = 8;
						}
					}
				}
				else if(e.KeyCode == Keys.Up)
				{
					row --;
					if(row<0)
						row = 0;
				}
				else if(e.KeyCode == Keys.Down)
				{
					row ++;
					if(row>8)
						row = 8;
				}

				board_m.SetCurrentPos(row, col);
				board_display.Invalidate();
			}
		}

		private void Form1_Resize(object sender, System.EventArgs e)
		{
			this.board_display.Invalidate();
		}

		private void solveButton_Click(object sender, System.EventArgs e)
		{
			Solver solver = new Solver(board_m);
			int search_depth;
			// FindSolution fills the board in place. The depth shown counts each value placed
			// during the backtracking search.
			if(solver.FindSolution(out search_depth))
			{
				board_display.Invalidate();
				complexityBox.Text = search_depth.ToString();
			}
			else
			{
				System.Windows.Forms.MessageBox.Show("No solution found, check your entries");
			}
		}

		private void clearButton_Click(object sender, System.EventArgs e)
		{
			// A fresh board also drops the selected cell, so the next paint hides the number box.
			board_m = new SudokuBoard(size_m);
			board_display.Invalidate();
			complexityBox.Clear();
			complexityBox.Text = " ";
		}

		private void hintButton_Click(object sender, System.EventArgs e)
		{
			// Clears the selection so the input box does not cover a marker. The markers are drawn
			// straight onto the control rather than in Paint, so the next repaint erases them.
			numberBox.Enabled = false;
			numberBox.Visible = false;
			board_m.SetCurrentPos(-1, -1);

			ArrayList candidates = new ArrayList();
			Solver solver = new Solver(board_m);
			solver.GenerateCandidates(candidates);
			int width = board_display.Width / size_m;
			int height = board_display.Height / size_m;
			for(int i=0; i<candidates.Count; i++)
			{
				Candidate c = (Candidate) candidates[i];
				Color color;
				// Red, orange and yellow mark empty cells with one, two or three possible values;
				// cells with more get white.
				switch(c.NumCandidates())
				{
					case 1:
						color = Color.Red; break;
					case 2:
						color = Color.Orange; break;
					case 3:
						color = Color.Yellow; break;
					default:
						color = Color.White; break;
				}

				SolidBrush brush = new SolidBrush(color);
				System.Drawing.Graphics graphics = board_display.CreateGraphics();
				// The diameter is three quarters of the smaller cell side, and the circle is
				// centred in the cell.
				float circle_diameter = (float)(((width<height?width:height))*0.75);
				graphics.FillEllipse(brush, (float)(c.Col*width+width/2.0-circle_diameter/2.0), (float)(c.Row*height+height/2.0-circle_diameter/2.0),circle_diameter, circle_diameter);
				graphics.Dispose();
				brush.Dispose();
			}
		}

		private void generateButton_Click(object sender, System.EventArgs e)
		{
			// Shows an empty board while the worker runs. The worker fills its own board and swaps
			// it in only when done, so edits made meanwhile are lost.
			board_m = new SudokuBoard(size_m);
			complexityBox.Clear();
			board_display.Invalidate();
            generate_thread_m = new Thread(new ThreadStart(GenerateSudokuThread));
            generate_thread_m.Name = "Sudoku Generation Thread";
            generate_thread_m.Start();
		}
		
        /// <summary>
        /// Builds a full grid from a random first row and first column, then empties cells in
        /// random order, keeping each removal only while exactly one solution remains.
        /// </summary>
        private void GenerateSudokuThread()
        {
            SudokuBoard generated_board = new SudokuBoard(size_m);
            int[] index_array = new int[size_m];
            for (int i = 0; i < size_m; i++)
            {
                index_array[i] = i;
            }

            Random random = new Random();
            // This is a Fisher–Yates shuffle that writes each chosen value into row 0. It leaves
            // index_array[i] equal to the value at column i.
            for (int i = 0; i < size_m; i++)
            {
                int index = random.Next(size_m - i) + i;
                generated_board.SetValue(0, i, index_array[index]);
                int tmp = index_array[i];
                index_array[i] = index_array[index];
                index_array[index] = tmp;
            }
            // Takes a random value from positions r..8, which holds the values not yet in column
            // 0. When CheckPosition rejects it, r-- makes the loop retry the same row.
            for (int r = 1; r < size_m; r++)
            {
                int index = random.Next(size_m - r) + r;
                if (generated_board.CheckPosition(r, 0, index_array[index]))
                {
                    generated_board.SetValue(r, 0, index_array[index]);
                    int tmp = index_array[r];
                    index_array[r] = index_array[index];
                    index_array[index] = tmp;
                }
                else
                {
                    r--;
                }
            }
			// Reports 1% once the seeded row and column are in place.
			object[] param = new object[] {1};
			BeginInvoke(DelegateUpdateProgress_m, param);

            Solver solver = new Solver(generated_board);
            int search_depth_dummy;
            // Fills every remaining cell in place to give a complete grid.
            solver.FindSolution(out search_depth_dummy);

            //digging holes
            int[] digging_cycle = new int[81];
            for (int i = 0; i < 81; i++)
                digging_cycle[i] = i;

            // Shuffles the order in which the 81 cells will be emptied.
            for (int i = 0; i < 81; i++)
            {
                int index = random.Next(81 - i) + i;
                int tmp = digging_cycle[i];
                digging_cycle[i] = digging_cycle[index];
                digging_cycle[index] = tmp;
             }

            for (int t = 0; t < 81; t++)
            {
				// The percentage is taken over t from 0 to 80, so the last cell reports 100.
				param = new object[] {(int)(t*100.0/(80.0))};
				BeginInvoke(DelegateUpdateProgress_m, param);
                // Cell index 0..80 maps to row index/9 and column index%9; for example, 40 gives
                // row 4, column 4.
                int val = generated_board.GetValue(digging_cycle[t] / size_m, digging_cycle[t] % size_m);
                generated_board.SetValue(digging_cycle[t] / size_m, digging_cycle[t] % size_m, -1);
                solver = new Solver(generated_board);
                // The value goes back when removing it leaves no solution or more than one.
                // CheckUniqueSolution empties the cells it filled, so only the kept givens remain.
                if (!solver.CheckUniqueSolution())
                {
                    generated_board.SetValue(digging_cycle[t] / size_m, digging_cycle[t] % size_m, val);
                }
            }
            param = new object[] {generated_board};
            // Unlike the progress calls, Invoke blocks until the form's thread has taken the
            // board.
            Invoke(DelegateGenerationDone_m, param);
        }

        private void UpdateProgress(int percent)
        {
            // The bar is painted directly on the text box and is not stored, so any repaint of the
            // box removes it.
            label1.Text = "Generating: " + percent.ToString() + "%";
            System.Drawing.Graphics graphics = complexityBox.CreateGraphics();
            graphics.FillRectangle(System.Drawing.Brushes.Lime, 0, 0, (complexityBox.Width*percent)/100, complexityBox.Height);
            graphics.Dispose();
        }

        private void GenerationDone(SudokuBoard board)
        {
            // This runs on the form's thread through Invoke, and replacing the board also drops
            // any selection made during generation.
            board_m = board;
            label1.Text = "Search depth";
            complexityBox.Clear();
            complexityBox.Text = " ";
            board_display.Invalidate();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// Stops a generation that is still running, whose updates would otherwise reach the
				// closed window and throw on the worker thread.
				if(generate_thread_m != null)
				{
					generate_thread_m.Abort();
					generate_thread_m.Join();
				}
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.solveButton = new System.Windows.Forms.Button();
			this.complexityBox = new System.Windows.Forms.TextBox();
			this.board_display = new System.Windows.Forms.PictureBox();
			this.numberBox = new System.Windows.Forms.TextBox();
			this.clearButton = new System.Windows.Forms.Button();
			this.hintButton = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.generateButton = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.board_display)).BeginInit();
			this.SuspendLayout();
			// 
			// solveButton
			// 
			this.solveButton.Anchor = ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
			this.solveButton.Location = new System.Drawing.Point(364, 444);
			this.solveButton.Name = "solveButton";
			this.solveButton.Size = new System.Drawing.Size(68, 31);
			this.solveButton.TabIndex = 1;
			this.solveButton.Text = "Solve";
			this.solveButton.Click += new System.EventHandler(this.solveButton_Click);
			// 
			// complexityBox
			// 
			this.complexityBox.Anchor = ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left));
			this.complexityBox.Location = new System.Drawing.Point(12, 455);
			this.complexityBox.Name = "complexityBox";
			this.complexityBox.Size = new System.Drawing.Size(108, 20);
			this.complexityBox.TabIndex = 2;
			// 
			// board_display
			// 
			this.board_display.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.board_display.BackColor = System.Drawing.SystemColors.Window;
			this.board_display.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.board_display.Location = new System.Drawing.Point(12, 12);
			this.board_display.Name = "board_display";
			this.board_display.Size = new System.Drawing.Size(420, 420);
			this.board_display.TabIndex = 4;
			this.board_display.TabStop = false;
			this.board_display.Paint += new System.Windows.Forms.PaintEventHandler(this.board_display_Paint);
			this.board_display.MouseClick += new System.Windows.Forms.MouseEventHandler(this.board_display_MouseClick);
			// 
			// numberBox
			// 
			this.numberBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.numberBox.Enabled = false;
			this.numberBox.Location = new System.Drawing.Point(33, 332);
			this.numberBox.MaxLength = 1;
			this.numberBox.Name = "numberBox";
			this.numberBox.Size = new System.Drawing.Size(38, 13);
			this.numberBox.TabIndex = 5;
			this.numberBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.numberBox.Visible = false;
			this.numberBox.TextChanged += new System.EventHandler(this.numberBox_TextChanged);
			this.numberBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.numberBox_KeyDown);
			// 
			// clearButton
			// 
			this.clearButton.Anchor = ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
			this.clearButton.Location = new System.Drawing.Point(290, 444);
			this.clearButton.Name = "clearButton";
			this.clearButton.Size = new System.Drawing.Size(68, 31);
			this.clearButton.TabIndex = 6;
			this.clearButton.Text = "Clear";
			this.clearButton.Click += new System.EventHandler(this.clearButton_Click);
			// 
			// hintButton
			// 
			this.hintButton.Anchor = ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
			this.hintButton.Location = new System.Drawing.Point(216, 444);
			this.hintButton.Name = "hintButton";
			this.hintButton.Size = new System.Drawing.Size(68, 31);
			this.hintButton.TabIndex = 7;
			this.hintButton.Text = "Hint";
			this.hintButton.UseVisualStyleBackColor = true;
			this.hintButton.Click += new System.EventHandler(this.hintButton_Click);
			// 
			// label1
			// 
			this.label1.Anchor = ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left));
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(13, 438);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(71, 13);
			this.label1.TabIndex = 8;
			this.label1.Text = "Search depth";
			// 
			// generateButton
			// 
			this.generateButton.Anchor = ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
			this.generateButton.Location = new System.Drawing.Point(142, 444);
			this.generateButton.Name = "generateButton";
			this.generateButton.Size = new System.Drawing.Size(68, 31);
			this.generateButton.TabIndex = 9;
			this.generateButton.Text = "Generate";
			this.generateButton.UseVisualStyleBackColor = true;
			this.generateButton.Click += new System.EventHandler(this.generateButton_Click);
			// 
			// SudokuForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(444, 487);
			this.Controls.Add(this.generateButton);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.hintButton);
			this.Controls.Add(this.clearButton);
			this.Controls.Add(this.numberBox);
			this.Controls.Add(this.board_display);
			this.Controls.Add(this.complexityBox);
			this.Controls.Add(this.solveButton);
			this.Name = "SudokuForm";
			this.Text = "Sudoku";
			this.Resize += new System.EventHandler(this.Form1_Resize);
			((System.ComponentModel.ISupportInitialize)(this.board_display)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
