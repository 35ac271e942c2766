namespace Common.Classes
{    public delegate ViewFilterInfo GetViewFilterDelegate();
}
