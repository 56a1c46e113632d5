/*
 * Serializable data holders for story output: each Line pairs a text with its tags, and
 * RenderedContent keeps an ordered list of printed lines.
 */
using System;
using System.Collections.Generic;

namespace LorroRa
{
	[Serializable]
	public class Line
	{
		public string text;
		public List<string> tags;

		public Line()
		{
		}

		public Line(string text, List<string> tags)
		{
			this.text = text;
			this.tags = tags;
		}
	}

	[Serializable]
	public class RenderedContent
	{
		public List<Line> printedLines = new List<Line>();
	}
}
