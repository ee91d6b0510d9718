/*
 * Tests of DataReader's CSV table loading. Tables are keyed by the first column, as strings or
 * ints; rows with the wrong cell count are dropped, blank cells keep the default, and decimals
 * read the same under any current culture. Resources.Register supplies in-memory assets for cases
 * not in the game's data.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class DataTests
	{
		/// <summary>
		/// xUnit makes a new instance for each test, so each starts in the invariant culture
		/// whatever an earlier test left.
		/// </summary>
		public DataTests() { CultureInfo.CurrentCulture = CultureInfo.InvariantCulture; }

		[Fact]
		public void BuildingTableLoadsFromResourcesByName()
		{
			Dictionary<string, BuildingInfo> table = DataReader.LoadTable<BuildingInfo>("Data/Building");
			Assert.True(table.ContainsKey("Car"));
			Assert.True(table["gaolou1"].hp > 0);
		}

		[Fact]
		public void RowsWithTheWrongCellCountAreDroppedAndBlankCellsKeepTheDefault()
		{
			// The header has seven columns: row B has three cells and is dropped, while row C has
			// seven, with hp and special blank.
			Resources.Register("Test/Buildings", new TextAsset { text = "name,hp,value,cashDrop,fury,wantedLv,special\nA,10,1,0.5,2,1,x\nB,10,1\nC,,1,0.5,2,1,\n" });
			Dictionary<string, BuildingInfo> table = DataReader.LoadTable<BuildingInfo>("Test/Buildings");
			Assert.Equal(new[] { "A", "C" }, new List<string>(table.Keys).ToArray());
			Assert.Equal(0.5f, table["A"].cashDrop);
			Assert.Equal(0f, table["C"].hp);
		}

		[Fact]
		public void DecimalsWithPointsReadTheSameUnderACommaDecimalLocale()
		{
			CultureInfo comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
			// With a comma decimal and a point group separator, "0.5" parsed under the current
			// culture would not come out as 0.5.
			comma.NumberFormat.NumberDecimalSeparator = ",";
			comma.NumberFormat.NumberGroupSeparator = ".";
			Resources.Register("Test/CommaBuildings", new TextAsset { text = "name,hp,value,cashDrop,fury,wantedLv,special\nA,10,1,0.5,2,1,x\n" });
			CultureInfo.CurrentCulture = comma;
			try
			{
				Assert.Equal(0.5f, DataReader.LoadTable<BuildingInfo>("Test/CommaBuildings")["A"].cashDrop);
				Assert.Equal(0.5f, DataReader.LoadList<BuildingInfo>("Test/CommaBuildings", true)[0].cashDrop);
				Assert.Equal(0.5f, DataReader.LoadTable<string, BuildingInfo>("Test/CommaBuildings")["A"].cashDrop);
			}
			finally
			{
				CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
			}
		}

		[Fact]
		public void StageTableIsKeyedByStageNumber()
		{
			Dictionary<int, StageInfo> stages = DataReader.LoadTable<int, StageInfo>("Data/Stage");
			Assert.Equal(60, stages.Count);
			Assert.Equal(0, stages[1].unlockStar);
		}
	}
}
