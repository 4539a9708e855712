using System;
using System.IO;
using Xunit;

namespace App.Tests
{
	public class ExcelBoardTests
	{
		/// <summary>
		/// Reads the sample board's Config sheet through the Excel stand-in the way BoardPlayer.LoadSettings
		/// does (cells B4:H4, then C9:F38, B41:J41, B44:F44 and B47:I47 as 1-based arrays), and checks that
		/// every cell it names falls inside one stock's block and outside the chart panel's cells.
		/// </summary>
		[Fact]
		public void SampleBoardConfigIsReadAsLoadSettingsIndexesIt()
		{
			Excel.Application app = new Excel.ApplicationClass();
			Excel._Worksheet config = (Excel._Worksheet)app.Workbooks.Open(SampleBoard()).Worksheets["Config"];
			Excel.Range cells = config.Cells;
			int[] grid = new int[6];
			for (int i = 0; i < 6; i++) {
				grid[i] = Convert.ToInt32(((Excel.Range)cells[4, 2 + i]).Value);
				Assert.True(grid[i] >= 1);
			}
			Assert.Equal(6, Convert.ToInt32(((Excel.Range)cells[4, 8]).Interior.ColorIndex));
			int blockRows = grid[4] - grid[0];
			int blockCols = grid[5] - grid[1];

			object[,] panel = Row(config, 47, 8);
			Assert.Equal(1, Convert.ToInt32(panel[1, 1]));
			int[] chart = { Convert.ToInt32(panel[1, 2]), Convert.ToInt32(panel[1, 3]), Convert.ToInt32(panel[1, 4]), Convert.ToInt32(panel[1, 5]) };
			Assert.True(chart[2] < blockRows && chart[3] < blockCols);

			object[,] map = (object[,])config.get_Range((Excel.Range)cells[9, 3], (Excel.Range)cells[38, 6]).Value;
			Assert.Equal(30, map.GetLength(0));
			int items = 0;
			for (int row = 1; row <= 30; row++) {
				if (map[row, 1] == null) {
					continue;
				}
				AssertBeside(chart, int.Parse(map[row, 1].ToString()), int.Parse(map[row, 2].ToString()), 1, 1, blockRows, blockCols);
				Assert.NotEqual("", map[row, 3].ToString().Trim());
				items++;
			}
			Assert.Equal(10, items);

			// Best bid/ask: header row, then rank asks and rank bids, over the columns up to the bid quantity.
			object[,] quote = Row(config, 41, 9);
			int rank = Convert.ToInt32(quote[1, 5]);
			int lastCol = Convert.ToInt32(Convert.ToInt32(quote[1, 4]) > 0 ? quote[1, 9] : quote[1, 7]);
			AssertBeside(chart, Convert.ToInt32(quote[1, 2]), Convert.ToInt32(quote[1, 3]), rank * 2 + 2, lastCol + 1, blockRows, blockCols);
			object[,] depth = Row(config, 44, 5);
			AssertBeside(chart, Convert.ToInt32(depth[1, 2]), Convert.ToInt32(depth[1, 3]), Convert.ToInt32(depth[1, 4]), Convert.ToInt32(depth[1, 5]) + 1, blockRows, blockCols);
		}

		private static object[,] Row(Excel._Worksheet sheet, int row, int count)
		{
			Excel.Range cells = sheet.Cells;
			object[,] values = (object[,])sheet.get_Range((Excel.Range)cells[row, 2], (Excel.Range)cells[row, 1 + count]).Value;
			Assert.Equal(1, values.GetLowerBound(1));
			Assert.Equal(count, values.GetLength(1));
			return values;
		}

		/// <summary>The rows x cols cells from (row, col) lie in the block and none under the chart.</summary>
		private static void AssertBeside(int[] chart, int row, int col, int rows, int cols, int blockRows, int blockCols)
		{
			Assert.True(row >= 0 && col >= 0 && row + rows <= blockRows && col + cols <= blockCols);
			Assert.True(row + rows - 1 < chart[0] || row > chart[2] || col + cols - 1 < chart[1] || col > chart[3]);
		}

		private static string SampleBoard()
		{
			DirectoryInfo dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
			while (!File.Exists(Path.Combine(dir.FullName, "002_App/data/Sample_ES.xls"))) {
				dir = dir.Parent;
			}
			return Path.Combine(dir.FullName, "002_App/data/Sample_ES.xls");
		}
	}
}
