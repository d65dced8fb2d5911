// Stand-in for the NativeShare plug-in (no share sheet): Share logs the title, subject, text and file.
using System.Collections.Generic;
using UnityEngine;

public class NativeShare
{
	private string m_title;
	private string m_subject;
	private string m_text;
	private readonly List<string> m_files = new List<string>();

	public NativeShare SetTitle(string title)
	{
		m_title = title;
		return this;
	}

	public NativeShare SetSubject(string subject)
	{
		m_subject = subject;
		return this;
	}

	public NativeShare SetText(string text)
	{
		m_text = text;
		return this;
	}

	public NativeShare AddFile(string filePath)
	{
		m_files.Add(filePath);
		return this;
	}

	public void Share()
	{
		Debug.Log("[NativeShare] Title: " + m_title + "\nSubject: " + m_subject + "\nText: " + m_text + "\nFile: " + string.Join(", ", m_files));
	}
}
