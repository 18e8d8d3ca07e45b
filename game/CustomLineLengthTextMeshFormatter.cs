 

/// <summary>
/// Takes line lengths from lineLengths by index and defers to the base formatter past its end.
/// </summary>
class CustomLineLengthTextMeshFormatter  : TextMeshFormatter
{
    public int[] lineLengths;
	
	
	protected override int LineLenth(int lineNumber)
	{
		if (lineNumber < lineLengths.Length) return lineLengths[lineNumber];
		return base.LineLenth(lineNumber);
	}
}
