/*
 * An empty public class with no members or behaviour of its own.
 */
namespace QualeLia.Common
{
    public class BaseDataTableEntity
    {
    }
}
