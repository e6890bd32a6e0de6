/// <summary>
/// Reference-type counter that converts to true while its count is above zero, so overlapping
/// enters and exits can be tracked. Add and Subtract change it in place, while + and - return a new
/// counter.
/// </summary>
public class CounterLit
{
    int _counter;

    public static implicit operator bool(CounterLit comparer)
    {
        return comparer._counter > 0;
    }

    public static CounterLit operator +(CounterLit counter, int number)
    {
        return new CounterLit
        {
            _counter = counter._counter + number
        };
    }

    public void Add(int number = 1)
    {
        _counter += number;
    }

    public void Subtract(int number = 1)
    {
        _counter -= number;
    }


    public static CounterLit operator -(CounterLit counter, int number)
    {
        return counter + (-number);
    }
}
