namespace ElroNex
{
    /// <summary>
    /// MainResource.resx 的资源类型，CInfoStringName 通过它找到资源所在的程序集
    /// </summary>
    public class MainResource
    {
    }
}
