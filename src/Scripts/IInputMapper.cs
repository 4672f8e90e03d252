/// <summary>
/// Adds its listeners to the context it is given.
/// </summary>
public interface IInputMapper
{
	void Register(IInputContext context);
}
