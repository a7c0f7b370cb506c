/// <summary>
/// Mutable generic holders grouping one to six values in public fields o1 to o6, each set by the
/// constructor in argument order and freely reassignable afterward. The classes differ only by
/// arity, so the number of type arguments picks the variant.
/// </summary>
public class Set<T1>
{
	public T1 o1;

	/// <summary>
	/// No checks are made: reference arguments are stored as given, so the holder and the caller
	/// share the same objects.
	/// </summary>
	public Set(T1 o1)
	{
		this.o1=o1;
	}
}
public class Set<T1,T2>
{
	public T1 o1;
	public T2 o2;

	public Set(T1 o1, T2 o2)
	{
		this.o1=o1;
		this.o2=o2;
	}
}
public class Set<T1,T2,T3>
{
	public T1 o1;
	public T2 o2;
	public T3 o3;

	public Set(T1 o1, T2 o2, T3 o3)
	{
		this.o1=o1;
		this.o2=o2;
		this.o3=o3;
	}
}
public class Set<T1,T2,T3,T4>
{
	public T1 o1;
	public T2 o2;
	public T3 o3;
	public T4 o4;

	public Set(T1 o1, T2 o2, T3 o3, T4 o4)
	{
		this.o1=o1;
		this.o2=o2;
		this.o3=o3;
		this.o4=o4;
	}
}
public class Set<T1, T2, T3, T4, T5>
{
	public T1 o1;
	public T2 o2;
	public T3 o3;
	public T4 o4;
	public T5 o5;
	
	public Set(T1 o1, T2 o2, T3 o3, T4 o4, T5 o5)
	{
		this.o1 = o1;
		this.o2 = o2;
		this.o3 = o3;
		this.o4 = o4;
		this.o5 = o5;
	}
}
public class Set<T1,T2,T3,T4,T5,T6>
{
	public T1 o1;
	public T2 o2;
	public T3 o3;
	public T4 o4;
	public T5 o5;
	public T6 o6;

	public Set(T1 o1, T2 o2, T3 o3, T4 o4, T5 o5, T6 o6)
	{
		this.o1=o1;
		this.o2=o2;
		this.o3=o3;
		this.o4=o4;
		this.o5=o5;
		this.o6=o6;
	}
}
