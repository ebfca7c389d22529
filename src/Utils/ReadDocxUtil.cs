/*
 * Reads a .docx file with NPOI and joins its paragraph texts into one string, each followed by
 * "<br>" and two "&nbsp" tokens. A missing file gives an empty string.
 */
using System;
using System.Collections.Generic;
using System.IO;
using NPOI.XWPF.UserModel;

namespace welmetix.Utils
{
    public class ReadDocxUtil
    {
        public static string ReadFileContentDoc(string filePath)
        {
            string file = filePath;
            string txt = "";
            if (File.Exists(file))
            {
                FileStream fileStream = new FileStream(file, FileMode.Open);
                try
                {
                    XWPFDocument doc = new XWPFDocument(fileStream);
                    IList<XWPFParagraph> paragraphs = doc.Paragraphs;
                    foreach (XWPFParagraph para in paragraphs)
                    {
                        txt += para.ParagraphText + "<br>&nbsp&nbsp";
                    }
                    fileStream.Close();
                }
                catch (Exception)
                {
                    // The stream is also closed on failure, and the exception is then rethrown
                    // unchanged to the caller.
                    fileStream.Close();
                    throw;
                }
            }
            return txt;
        }
    }
}
