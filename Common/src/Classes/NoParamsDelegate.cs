namespace Common.Classes
{    public delegate void NoParamsDelegate();
}
