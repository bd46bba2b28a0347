namespace IxvaDex.Layouts.IxvaDex
{
    public class DocSetHomePage
    {
    }
}
