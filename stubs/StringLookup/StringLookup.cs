// STAND-IN for the lookup that hides some of the code's own strings. It decodes nothing: it
// answers each id as its decimal text, so the callers run as far as that allows.
namespace StringLookup
{
    public static class StringLookup
    {
        public static string ER0r4tL4sa(int id)
        {
            return id.ToString();
        }
    }
}
