/*
 * Parses a condition string into a variable, an optional mood, an operator and one or two
 * single-digit values. The last character is the value and the one before it is the operator, so
 * "fox_happy>3" gives var "fox", mood "happy", above, 3. "x 1to3" gives between 1 and 3. A string
 * without an operator becomes active, with the whole text as the variable.
 */
using UnityEngine;

[System.Serializable]
public class Condition
{
    public string var;
    public Ope operation;
    public float val;
    public float secondval;

    public string mood = "neutral";

	public Condition(string raw)
	{
        string ope = raw.Substring(raw.Length - 2, 1);
        float.TryParse(raw.Substring(raw.Length - 1, 1), out val);
        int len = 0;
        switch (ope)
        {
            case ">":
                operation = Ope.above;
                len = 2;
                break;
            case "<":
                operation = Ope.below;
                len = 2;
                break;
            case "=":
                operation = Ope.equal;
                len = 2;
                break;
            default:
                {
                   
                    // A string shorter than three characters reaches this line with a negative
                    // start index, and Substring throws.
                    if (raw.Substring(raw.Length-3,2) == "to")
                    {
                        float.TryParse(raw.Substring(raw.Length - 4, 1), out val);
                        float.TryParse(raw.Substring(raw.Length - 1, 1), out secondval);
                        operation = Ope.between;
                        len = 4;
                        break;
                    }
                    else
                    {
                        operation = Ope.active;
                        break;
                    }
                   
                }
                
        }
        var temp = raw.Substring(0, raw.Length - len).Trim();
		if (temp.Contains("_"))
		{
			var splittemp = temp.Split('_');
            var = splittemp[0];
            // Only the first two parts of the split are used; without an underscore, mood keeps
            // "neutral".
            mood = splittemp[1];
		}
        else
        {
            var = temp;
        }
	}

	public Condition(string var, float value, Ope operation)
	{
		this.var = var;
		this.operation = operation;
		// mood stays "neutral" and secondval stays 0 with this constructor.
		val = value;
	}
}
