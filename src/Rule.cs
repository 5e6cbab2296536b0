/*
 * Describes one cellular automaton rule as a set of tests on a 3×3×3 neighbourhood of byte states,
 * along with the state held in ReturnState for callers to use when it matches. Callers build the
 * rule with AddNeibCondition2Rule and AddCounterCondition2Rule, then call MatchedRule for each
 * neighbourhood. A match needs every fixed-cell condition and every counting condition to hold, so
 * a rule with none matches any field.
 */
using System.Collections;

/// <summary>
/// Rule of the Cellular Automat
/// </summary>
public class Rule
{
	public Rule()
	{
		compareArray.Initialize();
	}
	
	// property
	private byte returnState;
	public byte ReturnState
	{
		get { return returnState;}
		set { returnState = value;}
	}
	
	//subclass
	private struct CounterCondition
	{
		public int stateComparator;
		public int referenceComparator;
		public byte countableState;
		public int referenceValue;
	}
	
	//vars
	private byte[,,] compareArray = new byte [3,3,3];
	private ArrayList conditions = new ArrayList();
	private ArrayList counterConditions = new ArrayList();
	
	public void AddNeibCondition2Rule(int[] neighbour, byte state)
	{
		// Each coordinate must be 0 to 2. Adding the same cell twice keeps only the later state,
		// since both list entries read the same slot.
		compareArray[neighbour[0],neighbour[1],neighbour[2]] = state;
		conditions.Add(neighbour);
	}
	
	public void AddCounterCondition2Rule(int stateComparator, byte countableState, int referenceComparator, int referenceValue)
	{
		CounterCondition cc = new CounterCondition();
		cc.stateComparator = stateComparator;
		cc.referenceComparator = referenceComparator;
		cc.countableState = countableState;
		cc.referenceValue = referenceValue;
		counterConditions.Add(cc);
	}
	
	public bool MatchedRule(byte[,,] neigField)
	{
		// test conditions
		for(int i=0;i<conditions.Count; i++)
		{
			int[] neighbour = (int[])conditions[i];
			if(compareArray[neighbour[0],neighbour[1],neighbour[2]] != neigField[neighbour[0],neighbour[1],neighbour[2]])
			{
				return false;
			}
		}
		
		// test counter conditions
		for(int i=0;i<counterConditions.Count;i++)
		{
			CounterCondition cc = (CounterCondition)counterConditions[i];			
			// An unknown referenceComparator skips the test, so it cannot reject the field. For
			// example, with 'bigger' and referenceValue 3, a count of 4 passes and a count of 3
			// fails.
			switch(cc.referenceComparator){
				case 0: // smaller
					if(CountNeibWithState(cc.countableState, cc.stateComparator, neigField) >= cc.referenceValue)
						return false;
					break;
				case 1: // equal
					if(CountNeibWithState(cc.countableState, cc.stateComparator, neigField) != cc.referenceValue)
						return false;
					break;
				case 2: // bigger
					if(CountNeibWithState(cc.countableState, cc.stateComparator, neigField) <= cc.referenceValue)
						return false;
					break;
			}
		}
		
		return true;
	}
	
	/// <summary>
	/// Counts all 27 cells, the centre included, whose state compares to state as comparator says.
	/// An unknown comparator returns 0.
	/// </summary>
	private int CountNeibWithState(byte state, int comparator, byte[,,] neigField) {
		int returnValue = 0;
		
		// 0 for smaller, 1 for equal, 2 for bigger
		switch(comparator)
		{
			case(0):
				for(int i=0;i<3;i++)
				{
					for(int j=0;j<3;j++)
					{
						for(int k=0;k<3;k++)
						{
							if(neigField[i,j,k] < state)
								returnValue++;
						}
					}
				}
				return returnValue;
			case(1):
				for(int i=0;i<3;i++)
				{
					for(int j=0;j<3;j++)
					{
						for(int k=0;k<3;k++)
						{
							if(neigField[i,j,k] == state)
								returnValue++;
						}
					}
				}
				return returnValue;
			case(2):
				for(int i=0;i<3;i++)
				{
					for(int j=0;j<3;j++)
					{
						for(int k=0;k<3;k++)
						{
							if(neigField[i,j,k] > state)
								returnValue++;
						}
					}
				}
				return returnValue;
			default: 
				return returnValue;
		}
	}
}
