using System.Globalization;
using System.Text;

/// <summary>
/// Writes JSON text a part at a time: objects, named arrays and their elements, and named values. A float always
/// has a decimal point (3 is written 3.0) so that it is read back as a double; an int has none and is read back as
/// a long. ToString() gives the text.
/// </summary>
public class JSONBuilder
{
	private readonly StringBuilder m_Text = new StringBuilder();

	// Whether a value has been written since the last '{' or '[', so that the next one needs a comma.
	private bool m_NeedComma;

	public void BeginObject()
	{
		Separate();
		m_Text.Append('{');
	}

	public void EndObject()
	{
		m_Text.Append('}');
		m_NeedComma = true;
	}

	public void BeginArray(string pName)
	{
		AppendName(pName);
		m_Text.Append('[');
	}

	public void EndArray()
	{
		m_Text.Append(']');
		m_NeedComma = true;
	}

	public void BeginArrayElement()
	{
		Separate();
	}

	public void EndArrayElement()
	{
		m_NeedComma = true;
	}

	public void AppendValue(string pName, string pValue)
	{
		AppendName(pName);
		if (pValue == null)
		{
			m_Text.Append("null");
		}
		else
		{
			AppendString(pValue);
		}
		m_NeedComma = true;
	}

	public void AppendValue(string pName, float pValue)
	{
		AppendName(pName);
		string lNumber = pValue.ToString("R", CultureInfo.InvariantCulture);
		m_Text.Append(lNumber);
		if (lNumber.IndexOfAny(new[] { '.', 'E' }) < 0)
		{
			m_Text.Append(".0");
		}
		m_NeedComma = true;
	}

	public void AppendValue(string pName, bool pValue)
	{
		AppendName(pName);
		m_Text.Append(pValue ? "true" : "false");
		m_NeedComma = true;
	}

	public void AppendValue(string pName, int pValue)
	{
		AppendName(pName);
		m_Text.Append(pValue.ToString(CultureInfo.InvariantCulture));
		m_NeedComma = true;
	}

	public override string ToString()
	{
		return m_Text.ToString();
	}

	private void Separate()
	{
		if (m_NeedComma)
		{
			m_Text.Append(',');
		}
		m_NeedComma = false;
	}

	private void AppendName(string pName)
	{
		Separate();
		AppendString(pName);
		m_Text.Append(':');
	}

	private void AppendString(string pText)
	{
		m_Text.Append('"');
		foreach (char c in pText)
		{
			if (c == '"' || c == '\\')
			{
				m_Text.Append('\\').Append(c);
			}
			else if (c < ' ')
			{
				m_Text.Append("\\u").Append(((int)c).ToString("x4"));
			}
			else
			{
				m_Text.Append(c);
			}
		}
		m_Text.Append('"');
	}
}
