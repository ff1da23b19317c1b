/*
 * Checks an XML file named by the first command-line argument against a fixed schema and reports
 * the result in a message box and on the console. Start initializes the runtime, loads the file
 * through a schema-validating reader, then validates the loaded document again with Handler as the
 * callback. The exit code gives the outcome: 0 passed, 1 schema validation failure, 2 any other
 * failure, 3 no argument.
 */
namespace BrateRa.Exe {
    using System;
    using System.Windows.Forms;
    using System.Runtime.CompilerServices;
	using Vulcan;
	using Vulcan.Internal;
	using Vulcan.Runtime;
	using Vulcan.RDD;
    using System.Xml;
    using System.Xml.Schema;





	/// <summary>
	/// All members are static, and the private constructor keeps the class from being instantiated.
	/// </summary>
	[CompilerGlobalScope]
	internal sealed class Functions 
	{
        // METHODS / FUNCTIONS

		private Functions()
		{
		}
		// XML-Validation hat eine Meldung erzeugt.
        public static void Handler(Object sender, ValidationEventArgs e)
        {
            // Prints each message reported while XmlDocument.Validate runs, with a label chosen by
            // its severity; it does not change the exit code.
            if(e.Severity == XmlSeverityType.Error)
            {
                Console.WriteLine("Error: {0}", e.Message);
            }
            else if(e.Severity == XmlSeverityType.Warning)
            {
                Console.WriteLine("Warning {0}", e.Message);
            }
            else
            {
                Console.WriteLine("WederNoch {0}", e.Message);
            }
        }
		/// <summary>
		/// STAThread is needed for the Windows Forms message boxes shown by Start; Main only passes
		/// its arguments through.
		/// </summary>
		[STAThread]
		static int Main(string[] args) => Start(args);

		// Einstieg
		[STAThread]
		public static int Start(string[] asCmdLine) {
            RuntimeInit.InitializeRuntime();
            string sKopf = "\r\n\r\n"+"Copyright (c) 2013 Max Mustermann, Musterstadt.\r\n\r\n" +"http://www.mustermann.example/GCR";

            int iErgebnis;

            // Only the first argument is used; any further arguments are ignored.
            if (asCmdLine.Length > 0)
            {

                string sDatei = asCmdLine[0];
                try
                {
                    Console.WriteLine("Hallo Welt");
                    XmlReaderSettings reader_settings = new XmlReaderSettings();
                    // The relative schema path is resolved against the current directory, so a
                    // missing schema file makes this call throw, which ends in exit code 2.
                    reader_settings.Schemas.Add
                          ("http://www.lverma.nrw.de/namespaces/geobasis/4.0/erh",
                          "XSD\\gb-erh.xsd");
                    reader_settings.ValidationType = ValidationType.Schema;
                    // Create an XmlReader with the specified settings.
                    using XmlReader reader = XmlReader.Create(sDatei, reader_settings);


                    // Load the document into the XmlDocument.
                    XmlDocument myDoc = new XmlDocument();
                    // The reader validates while loading and has no handler of its own, so a
                    // schema error throws XmlSchemaValidationException here, giving code 1.
                    myDoc.Load(reader);

                    // Add the ValidationEventHandler.
                    ValidationEventHandler eventHandler = new ValidationEventHandler(Handler);

                    // Validate the XmlDocument against the schema.
                    myDoc.Validate(eventHandler);
                    // Reached only when loading and the second validation both finish without
                    // throwing.
                    iErgebnis = 0;
                    MessageBox.Show("Die Datei\r\n" + sDatei + "\r" + "\n" + "entspricht formal den Vorgaben." + sKopf, "Ergebnis");
                }
                catch (XmlSchemaValidationException ex1)
                {

                    Console.WriteLine(ex1.Message);
                    iErgebnis = 1;
                    MessageBox.Show("Die Datei\r\n" + sDatei + "\r" + "\n" + "ist nicht gültig." + "\r" + "\n" + "\r" + "\n" + ex1.Message + sKopf, "Ergebnis");




                }
                catch (Exception ex1) {
                    	
                    Console.WriteLine(ex1.Message);
                    MessageBox.Show("Die Datei\r\n" + sDatei + "\r" + "\n" + "ist nicht gültig." + sKopf, "Ergebnis");
                     iErgebnis = 2;
                }

            }
            else
            {
                iErgebnis = 3;
                MessageBox.Show("Keine Datei angegeben." + "\r\n"+"\r\n"+"Ziehen Sie eine Datei auf das Icon." + "\r\n" +"\r\n"+"oder rufen Sie das Programm wie folgt auf:"+"\r\n"+"\r\n"+ "BrateRa.exe DateiName" + sKopf, "Ergebnis");
            }

            GC.Collect();
            GC.WaitForPendingFinalizers();
            return (iErgebnis);
        }

       
		} // Startup Class

    } // Name space
