// Stand-in for the Lua binding generator's marker: keeps a member out of the generated wrappers.
public class NoToLuaAttribute : System.Attribute
{
}
