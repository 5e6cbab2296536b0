/*
 * Checks how a CellularAutomat picks a cell's new state from a 3×3×3 field, and how counter
 * conditions count cells.
 */
using System.Collections;
using Xunit;

public class RuleTests
{
	private static Rule NewRule(byte returnState, int[] neighbour, byte state)
	{
		Rule rule = new Rule();
		rule.AddNeibCondition2Rule(neighbour, state);
		rule.ReturnState = returnState;
		return rule;
	}

	[Fact]
	public void FirstMatchingRuleWinsAndWithoutMatchTheCellStays()
	{
		CellularAutomat automat = new CellularAutomat();
		automat.AddRuleset2CA(new ArrayList { NewRule(5, new[] { 2, 1, 1 }, 1), NewRule(6, new[] { 2, 1, 1 }, 1), NewRule(7, new[] { 0, 1, 1 }, 1) });
		byte[,,] field = new byte[3, 3, 3];
		field[1, 1, 1] = 3;
		// No rule matches an empty neighbourhood, so the centre keeps 3.
		Assert.Equal(3, automat.CalcNewState(field));
		field[0, 1, 1] = 1;
		Assert.Equal(7, automat.CalcNewState(field));
		field[2, 1, 1] = 1;
		// Now all three rules match; 5 and 6 have the same condition, and 5, first in the list, is
		// returned.
		Assert.Equal(5, automat.CalcNewState(field));
	}

	[Fact]
	public void CountConditionsCountTheWholeFieldWithTheCell()
	{
		byte[,,] field = new byte[3, 3, 3];
		field[1, 1, 1] = 2;
		field[0, 0, 0] = 2;
		field[2, 2, 2] = 4;
		// comparators: 0 smaller, 1 equal, 2 bigger; 24 cells are 0, two are 2, one is 4
		int[,] cases = {
			// counted, state, result comparator, reference, matches
			{ 1, 2, 1, 2, 1 }, { 1, 2, 1, 1, 0 },
			{ 0, 2, 1, 24, 1 }, { 2, 2, 1, 1, 1 },
			{ 1, 0, 0, 25, 1 }, { 1, 0, 0, 24, 0 },
			{ 1, 0, 2, 23, 1 }, { 1, 0, 2, 24, 0 },
			{ 3, 0, 1, 0, 1 }, { 1, 0, 3, 99, 1 } };
		for (int i = 0; i < cases.GetLength(0); i++)
		{
			Rule rule = new Rule();
			rule.AddCounterCondition2Rule(cases[i, 0], (byte)cases[i, 1], cases[i, 2], cases[i, 3]);
			// Traced: row {0, 2, 1, 24} expects 24 cells below state 2, row {2, 2, 1, 1} one above
			// it, and row {1, 2, 1, 2} both 2s, centre included.
			Assert.True(rule.MatchedRule(field) == (cases[i, 4] == 1), "case " + i);
		}
	}
}
