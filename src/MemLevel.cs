// Performance sets Low, Media or High by memory size and leaves 2000 MB and more unset, so High is
// the default value.
public enum MemLevel
{
	High,
	Low,
	Media
}
