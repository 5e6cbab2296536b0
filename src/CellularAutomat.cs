using System;
using System.Collections;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using System.Windows.Forms;

/**
* The class calculates the new state of a cell from the rule set.
*/

public class CellularAutomat
{
	private ArrayList ruleset = new ArrayList();

	
	public void AddRuleset2CA(ArrayList ruleset)
	{
		this.ruleset = ruleset;
	}

	/// <summary>
	/// Rules are tried in list order and the first match wins; with no match the centre cell
	/// [1,1,1] keeps its state.
	/// </summary>
	public byte CalcNewState(Byte[,,] neigField)
	{
		for(int i = 0; i < ruleset.Count; i++)
		{
			Rule rule = (Rule)this.ruleset[i];
			if(rule.MatchedRule(neigField))
			{
				return rule.ReturnState;
			}
		}
		return neigField[1,1,1];
	}

}
