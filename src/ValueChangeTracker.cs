/*
 * Stores time-stamped values and answers which one holds at a given time, like a step curve with
 * no blending. Changes are appended in call order and both lookups stop at the first later entry,
 * so changes must be added in rising time order.
 */
using System.Collections.Generic;

//Class for holding value changes at runtime, more or less a very stupid animation curve

[System.Serializable]
public class ValueChangeTracker<T>
{
    #region ValueChange
    [System.Serializable]
    public class ValueChange<U>
    {
        public float atTime;
        public U toValue;

        public ValueChange(float _atTime, U _toValue)
        {
            atTime = _atTime;
            toValue = _toValue;
        }
    }
    #endregion

    public List<ValueChange<T>> valueChanges;

    public ValueChangeTracker()
    {
        valueChanges = new List<ValueChange<T>>();
    }

    public ValueChangeTracker(T _startValue) : this()
    {
        AddChange(0, _startValue);
    }

    public void AddChange(float _atTime, T _toValue)
    {
        valueChanges.Add(new ValueChange<T>(_atTime, _toValue));
    }

    /// <summary>
    /// Returns the value of the last change at or before _time: with (0, a) and (2, b), time 1.5
    /// gives a and time 2 gives b, while an empty list or an earlier time gives default(T).
    /// </summary>
    public T GetValue(float _time)
    {
		T ret = default(T);

        for (int i = 0; i < valueChanges.Count; i++)
        {
            if (valueChanges[i].atTime > _time)
            {
                break;
            }

            ret = valueChanges[i].toValue;
        }

        return ret;
    }

    /// <summary>
    /// Cuts the list at the first change later than _toTime, so changes at exactly that time are
    /// kept.
    /// </summary>
    public void RemoveToTime(float _toTime)
    {
        for (int i = 0; i < valueChanges.Count; i++)
        {
            if (valueChanges[i].atTime > _toTime)
            {
                valueChanges.RemoveRange(i, valueChanges.Count - i);
                break;
            }
        }
    }

    public override string ToString()
    {
        string s = string.Empty;

        for (int i = 0; i < valueChanges.Count; i++)
            s += i + ". atTime " + valueChanges[i].atTime + " toValue " + valueChanges[i].toValue + "\n";

        return string.Format("[IntStateChanges, Count = " + valueChanges.Count + "]:\n" + s);
    }
}
