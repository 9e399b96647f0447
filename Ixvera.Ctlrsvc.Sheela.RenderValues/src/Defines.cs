/// <summary>
/// Holds one compile-time string constant that names the module.
/// </summary>
internal struct Defines
{
    public const string ModuleName = "SHEELA";
}
