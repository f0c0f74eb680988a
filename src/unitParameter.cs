/// <summary>
/// An empty class whose parameterless constructor does nothing. It holds no fields or state.
/// </summary>
public class unitParameter {
	public unitParameter() {
	}
}
