/*
 * Abstract base that gives every selection row a primary key of type T.
 */
namespace Common.Model
{
    public abstract class ChooseFromList<T>
    {
        public T PrimaryKey { get; set; }

        protected ChooseFromList(T primaryKey)
        {
            PrimaryKey = primaryKey;
        }
    }
}
