namespace Peldatro
{
    /// <summary>
    /// Makes the object that <see cref="Singleton{T}"/> hands out.
    /// </summary>
    public delegate T CreateInstance<T>();
}
