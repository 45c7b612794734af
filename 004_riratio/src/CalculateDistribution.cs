/*
 * Splits a whole-number total over a set of slots in proportion to integer weights, so that the
 * parts add up to the total. A caller sets the slot count and minimum, calls InitTables, fills
 * every weight with SetRatio, sets TotToHandle, runs CalculateQuantities, then reads each part
 * with GetResult. The result, pivot and ratio arrays are state shared between these steps. The
 * bulk of the total is handed out through a truncated scale factor, and the leftover units go one
 * at a time to the slot with the lowest pivot score.
 */
using System;


public class CalculateDistribution
{
	/// <summary>
	/// Per-slot quantities handed out so far; cleared at the start of each calculation.
	/// </summary>
	private long[] result;
    /// <summary>
    /// Running score per slot. A slot's score falls by its ratio while it is below its fair share
    /// and rises by the total ratio each time it gets a unit, so the lowest score marks the most
    /// deserving slot.
    /// </summary>
    private long[] pivot;
    private long[] ratio;
    private long totRatio;
    /// <summary>
    /// Units still to hand out. This value is counted down in place, so it ends at zero after a
    /// full calculation and must be set again before another one.
    /// </summary>
    private long totToHandle;
	private long dim;
    private long minimum;

	public CalculateDistribution()
	{
	}

	/// <summary>
	/// The arrays are not sized here, so InitTables must follow; it allocates them from dim.
	/// </summary>
	public void SetParameters(int pDim, int pMinimum)
	{
        dim = pDim;
        minimum = pMinimum;
	}

	public void SetRatio(int index, int value)
	{
		ratio[index] = value;
	}

	public int TotToHandle
	{
		set
		{
			totToHandle = value;
		}
	}

    public void CalculateQuantities()
    {
        Array.Clear(result, 0, result.Length);
        totRatio = 0;
        for (int i = 0; i < dim; i++) {
            totRatio += ratio[i];
        }

        // A zero total weight would make Factor divide by zero, and a zero amount leaves nothing
        // to hand out, so in either case every result stays zero.
        if (totRatio != 0 && totToHandle != 0) {
            if (minimum > 0)
                ProcessMinimum();

            // Example: ratios 1 and 2 with 10 to hand out give factor 3.3, parts 3 and 6, and 1
            // unit left over.
            double factor = Factor(totToHandle, totRatio, 1);
            if (factor != 0) {
                for (int i = 0; i < dim; i++) {
                    result[i] = (long)(result[i] + ratio[i] * factor);
                    totToHandle -= (long)Math.Floor(ratio[i] * factor);
                }
            }

            // Continuing the example, both pivots are 0 and the tie goes to the larger ratio, so
            // slot 1 gets the last unit and the result is 3 and 7.
            while (totToHandle > 0) {
                int index;
                FindPivot(out index);
                if (ratio[index] > 0) {
                    result[index]++;
                    totToHandle--;
                }
                UpdatePivotTabel(index, 1);
            }
        }
    }

    public long GetResult(int index)
    {
        return result[index];
    }

    public void InitTables()
    {
        result = new long[dim];
        pivot = new long[dim];
        ratio = new long[dim];
        Array.Clear(pivot, 0, pivot.Length);
    }

	/// <summary>
	/// Picks the slot with the lowest pivot. Ties go to the larger ratio and, among equal ratios,
	/// to the first slot found.
	/// </summary>
	void FindPivot(out int selIndex)
	{
        selIndex = 0;
        long minVal = pivot[0];
        for (int j = 1; j < dim; j++) {
            if (pivot[j] < minVal) {
                selIndex = j;
				minVal = pivot[j];
			}
            else if (pivot[j] == minVal) {
                if (ratio[j] > ratio[selIndex])
                    selIndex = j;
            }
		}
	}

    /// <summary>
    /// Lowers the pivot of each slot still below the ceiling of its ratio times the factor for the
    /// units now left, then raises the chosen slot by the total ratio times value.
    /// </summary>
    void UpdatePivotTabel(int selIndex, int value)
    {
		for (int j = 0; j < dim; j++)
		{
            if (result[j] < Math.Ceiling(ratio[j] * Factor(totToHandle, totRatio, 1)))
				pivot[j] = pivot[j] - ratio[j] * value;
		}
		pivot[selIndex] = pivot[selIndex] + totRatio * value;
	}

    /// <summary>
    /// For each of minimum rounds, gives one unit to every slot with a positive ratio when at least
    /// dim units remain. Otherwise it gives units to the neediest slots below the minimum until
    /// none qualifies or the units run out.
    /// </summary>
    void ProcessMinimum()
    {
        for (int i = 0; i < minimum; i++) {
            int index;
            if (totToHandle >= dim) {
                for (int j = 0; j < dim; j++) {
                    if (ratio[j] > 0) {
                        result[j] += 1;
                        totToHandle -= 1;
                        UpdatePivotTabel(j, 1);
                    }
                }
            } else {
                do {
                    // -2 or -1 ends the loop; FindPivotMin returns -1 when every line with a ratio
                    // already holds the minimum.
                    index = -2;
                    if (totToHandle > 0) {
                        index = FindPivotMin();
                    }
                    if (index > -1 && ratio[index] > 0) {
                        result[index]++;
                        totToHandle--;
                        UpdatePivotTabel(index, 1);
                    }
                } while (index > -1);
            }
        }
    }

    /// <summary>
    /// Returns the slot with a positive ratio and the fewest units below minimum, with ties going
    /// to the lower pivot, or -1 when no slot qualifies.
    /// </summary>
    int FindPivotMin()
    {
        int j;
        long piv = 0;
        int selIdx= -1;
        long min = minimum;
        for (j = 0; j < dim; j++)
        {
            // Only lines with a ratio still below the minimum compete; the lowest result wins,
            // then the lowest pivot.
            if (result[j] < minimum && ratio[j] > 0) {
                if (result[j] < min) {
                    min = result[j];
                    piv = pivot[j];
                    selIdx = j;
                }
                else if (result[j] == min && pivot[j] < piv) {
                    piv = pivot[j];
                    selIdx = j;
                }
            }
        }
        return selIdx;
    }

    /// <summary>
    /// Divides, then truncates toward zero to the given number of decimals: Factor(10, 3, 1) turns
    /// 33.33 into 33, which gives 3.3.
    /// </summary>
    private double Factor(long numerator, long denominator, int digits)
    {
        double quotient;
        double div = Math.Pow(10, digits);
        quotient = (double)numerator / (double)denominator;
        quotient = Math.Truncate(quotient * div) / div;
        return quotient;
    }
}
