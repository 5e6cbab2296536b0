/*
 * Loads a cube of cell states and its rules from an XML file in two passes over the same file.
 * ValidateXml first reads the whole file against the schema and gathers messages in Errors and
 * Warnings through ValidationCallBack. Only if it finds neither does GenerateRules read the file
 * again and fill the caller's start cells, rules, direction flags, name, cube length and list of
 * used states. ReadPropertyFile is the one public entry and runs these steps in that order, then
 * copies the private messages into the caller's lists. Every state value read along the way is
 * recorded once in usedColor.
 */
using System;
using System.Collections;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Schema;


public class PropertyReader
{
	/// <summary>
	/// Outcome of either pass: Valid means no errors and no warnings were collected, and an error
	/// outranks a warning when both exist.
	/// </summary>
	public enum XmlValidatorResult {Valid, ErrorsExists, WarningsExists};
	
	/// <summary>
	/// Message strings collected during a pass; ValidateXml clears both lists at its start, and
	/// GenerateRules only appends to them.
	/// </summary>
	private ArrayList Errors;
	private ArrayList Warnings;
	/// <summary>
	/// Set by ReadPropertyFile before either pass runs, because both passes open the file by this
	/// path.
	/// </summary>
	private string xmlFileName;
	/// <summary>
	/// Relative schema path handed to both readers; loading it can throw, which both passes wrap
	/// and rethrow.
	/// </summary>
	private string xmlSchemaFileName = @"Presets\CaSchema.xsd";
		
	//Index: X,Y,Z
	int[] RightNeibState   =     {2,1,1};
	int[] LeftNeibState    =     {0,1,1};
	int[] BottonNeibState  =     {1,0,1};
	int[] TopNeibState     =     {1,2,1};
	int[] FrontNeibState   =     {1,1,0};
	int[] BackNeibState    =     {1,1,2};
	
	/// <summary>
	/// Each array gives one neighbour's position in the 3×3×3 block around the cell, with 1 on an
	/// axis meaning the cell's own position on that axis. The four edge positions below keep X at 1
	/// and move on Y and Z.
	/// </summary>
	int[] BordBottonFrontNeibState  =      {1,0,0};
	int[] BordBottonBackNeibState   =      {1,0,2};
	int[] BordTopFrontNeibState     =      {1,2,0};
	int[] BordTopBackNeibState      =      {1,2,2};
	
	int[] BordLeftFrontNeibState    =      {0,1,0};
	int[] BordLeftBackeNeibState    =      {0,1,2};
	int[] BordLeftBottonNeibState   =      {0,0,1};
	int[] BordLeftTopNeibState      =      {0,2,1};
	
	int[] BordRightBottonNeibState  =      {2,0,1};
	int[] BordRightTopNeibState     =      {2,2,1};
	int[] BordRightFrontNeibState      =      {2,1,0};
	int[] BordRightBackNeibState    =      {2,1,2};
	
	/// <summary>
	/// Corner positions change all three axes, so none of their indices is 1.
	/// </summary>
	int[] CornLeftBottonFrontNeibState =   {0,0,0};
	int[] CornLeftBottonBackNeibState =    {0,0,2};
	int[] CornLeftTopFrontNeibState    =   {0,2,0};
	int[] CornLeftTopBackNeibState     =   {0,2,2};

	int[] CornRightBottonBackNeibState =   {2,0,2};
	int[] CornRightBottonFrontNeibState = {2,0,0};
	int[] CornRightTopBackNeibState     = {2,2,2};
	int[] CornRightTopFrontNeibState   =  {2,2,0};

	/// <summary>
	/// The middle of the block; a rule's own-cell condition goes through the same
	/// neighbour-condition call with this offset.
	/// </summary>
	int[] CurrentCell    =     {1,1,1};

	//Konstruktor:
	public PropertyReader()
	{
		// Both lists are created once here and reused by every ReadPropertyFile call on this
		// instance.
		Errors = new ArrayList();
		Warnings = new ArrayList();
	}
	
	//für die Validierung
	private void ValidationCallBack(object sender, ValidationEventArgs args)
	{
		// Any severity other than Error, such as a schema warning, goes to Warnings.
		if (args.Severity == XmlSeverityType.Error)
			Errors.Add(args.Message);
		else
			Warnings.Add(args.Message);
			
	}
		
	/////////////////////////////////////
	//XML-Datei schon vorher validieren
	/////////////////////////////////////
	
	private XmlValidatorResult ValidateXml()
	{
		// Clearing here resets leftovers from an earlier call, so GenerateRules can later trust
		// that a Valid result means both lists started empty.
		Errors.Clear();
		Warnings.Clear();
		
		//erzeugen, warten, ob es klapt und den EventHandler aufwärmen
		//um das INFOSET aufzubauen
		XmlValidatingReader validator;
		try
		{
			// Failure to open the file is rethrown with the original as inner exception;
			// ReadPropertyFile catches it and reports only the message.
			validator = new XmlValidatingReader(new XmlTextReader(xmlFileName));
		}
		catch(Exception ex)
		{
			throw(new Exception("Fehler beim Einlesen der XML-Datei: "+ex.Message, ex));
		}
		
		// Schema validation reports problems through the handler rather than by throwing, so the
		// loop below can read to the end and gather every message.
		validator.ValidationType = ValidationType.Schema;
		validator.ValidationEventHandler += new ValidationEventHandler(ValidationCallBack);
			
		//jetzt noch das Schema hinzufügen
		//per Default wird der Pfad zur XML Datei als BaseURL gewählt
		try
		{
			// A null namespace makes the reader take the target namespace from the schema file
			// itself.
			validator.Schemas.Add(null, xmlSchemaFileName);
		}
		catch (Exception ex)
		{
			throw(new Exception("Fehler beim Hinzufügen des externen Schemas: "+ex.Message, ex));
		}
		
		//und jetzt validieren
		try
		{
			while (validator.Read());
			// The reader is closed on both the success path and the failure path, so the file is
			// released before GenerateRules opens it again.
			validator.Close();
		}
		catch(Exception ex)
		{
			validator.Close();
			// A reader exception, such as malformed XML, ends the pass but is logged as one error
			// instead of leaving the method.
			Errors.Add(ex.Message);
		}
		//alles klar
		if (this.Errors.Count == 0 && this.Warnings.Count == 0 )
			return XmlValidatorResult.Valid;
		// Reached only if at least one list is non-empty, so an empty Errors list here means
		// warnings alone.
		if (Errors.Count == 0)
			return XmlValidatorResult.WarningsExists;
		
		return XmlValidatorResult.ErrorsExists;
	}

	//////////////////////////////////
	//Erzeugen der Regeln
	//////////////////////////////////
	
	private XmlValidatorResult GenerateRules(out ArrayList initialStates, out ArrayList ruleset, ref bool[] neibDirections, ref string CAName, ref int borderLenght, ref ArrayList usedColor)
	{
		// The out lists are new on every call, so earlier results are never mixed in.
		initialStates = new ArrayList();
		ruleset = new ArrayList();
		
		//XML-Datei muss vorher validiert sein
		XmlValidatingReader validator;
		try
		{
			// Second reader on the same file; it relies on ValidateXml having passed, so the
			// element order below can be assumed.
			validator = new XmlValidatingReader(new XmlTextReader(xmlFileName));
		}
		catch(Exception ex)
		{
			throw(new Exception("Fehler beim Einlesen der XML-Datei: "+ex.Message, ex));
		}
		

		//jetzt noch das Schema hinzufügen
		//per Default wird der Pfad zur XML Datei als BaseURL gewählt
		try
		{
			validator.Schemas.Add(null, xmlSchemaFileName);
		}
		catch (Exception ex)
		{
			throw(new Exception("Fehler beim Hinzufügen des externen Schemas: "+ex.Message, ex));
		}
		
		//keine externen Entitäten auflösen
		validator.XmlResolver = null;

		try
		{
			// One pass over the whole document; each branch below matches a start element and then
			// reads forward through its children.
			while(validator.Read())
			{
				//Name
				if(validator.IsStartElement("Name"))
				{
					// Read moves from the start tag to its text node, whose Value holds the name.
					validator.Read();
					CAName = validator.Value;
				}
				if(validator.IsStartElement("CubeLenght"))
				{
					// An empty CubeLenght element falls back to a length of 64.
					if(validator.IsEmptyElement)
					{
						borderLenght = 64;
					}
					else
					{
						validator.Read();
						// Int32.Parse throws on non-numeric text; the catch at the end turns that
						// into an error entry.
						borderLenght = Int32.Parse(validator.Value);
					}
					
					
				}
				
				//InitialStates
				if(validator.IsStartElement("CellField"))
				{
					while (validator.IsStartElement("CellState")==false) validator.Read();
					
					validator.Read();
					// Byte.Parse accepts 0 to 255 only; a value such as 300 throws, and that ends
					// the pass as an error.
					this.AddToUsedColor(Byte.Parse(validator.Value), ref usedColor);
					byte CellState = Byte.Parse(validator.Value);
					
					// Layout is [X, XOffset, Y, YOffset, Z, ZOffset], each offset stored next to
					// its coordinate.
					int[] PositionArray = new int[6];
					
					while (validator.IsStartElement("XCoordinate")==false) validator.Read();
					
					validator.Read();
					PositionArray[0] = Int32.Parse(validator.Value);
					
					while (validator.IsStartElement("XOffset")==false) validator.Read();
					validator.Read();
					PositionArray[1] = Int32.Parse(validator.Value);

					// With borderLenght 64, X 60 with offset 4 gives 64 and passes, while offset 5
					// gives 65 and throws; the message then lands in Errors through the outer
					// catch.
					if((PositionArray[0] + PositionArray[1]) > borderLenght)
						throw(new Exception("The X-Coordinate from a cellfield of the initialcells exceeds the border of the cube! Please recheck it:"));

					while (validator.IsStartElement("YCoordinate")==false) validator.Read();
					validator.Read();
					PositionArray[2] = Int32.Parse(validator.Value);

					while (validator.IsStartElement("YOffset")==false) validator.Read();
					validator.Read();
					PositionArray[3] = Int32.Parse(validator.Value);

					if((PositionArray[2] + PositionArray[3]) > borderLenght)
						throw(new Exception("The Y-Coordinate from a cellfield of the initialcells exceeds the border of the cube! Please recheck it:"));
					
					
					while (validator.IsStartElement("ZCoordinate")==false) validator.Read();
					validator.Read();
					PositionArray[4] = Int32.Parse(validator.Value);

					while (validator.IsStartElement("ZOffset")==false) validator.Read();
					validator.Read();
					PositionArray[5] = Int32.Parse(validator.Value);

					if((PositionArray[4] + PositionArray[5]) > borderLenght)
						throw(new Exception("The Z-Coordinate from a cellfield of the initialcells exceeds the border of the cube! Please recheck it:"));
					
					
					// Entries are appended in pairs, a state byte followed by its six-int array,
					// so readers of initialStates must step through it two at a time.
					initialStates.Add(CellState);	
					initialStates.Add(PositionArray);
					
				}			
				
						
				//Rulestart: mit Rule, dann die Nachbarzustände, zuletzt CurrentCell
				if(validator.IsStartElement("Rule"))
				{
					// Collects the conditions read below; it is added to ruleset only once a
					// ReturnState is found.
					Rule referenceRule = new Rule();
					
					//Bedingungen an die Nachbarzellen, CellState ergibt einen return-Wert
					while (validator.IsStartElement("RightNeibState")==false) validator.Read();
					// An empty element means no condition for that direction; nothing is added and
					// no flag is set. The elements are looked for in a fixed order: faces, then
					// edges, then corners, then CurrentCell.
					if(!validator.IsEmptyElement)
					{
						validator.Read();
						this.AddToUsedColor(Byte.Parse(validator.Value), ref usedColor);
						// Right maps to flag 1 and Left to 0, Top to 2 and Botton to 3, Back to 4
						// and Front to 5.
						referenceRule.AddNeibCondition2Rule(RightNeibState, byte.Parse(validator.Value));
						
						//nun sagen, welcher neibstate schon gesetzt ist 
						neibDirections[1] = true;
					}
					
					// Stepping past the current node first makes sure the next search starts after
					// this element instead of matching it again.
					validator.Read();
					while (validator.IsStartElement("LeftNeibState")==false) validator.Read();
					if(!validator.IsEmptyElement)
					{
						validator.Read();
						this.AddToUsedColor(Byte.Parse(validator.Value), ref usedColor);
						referenceRule.AddNeibCondition2Rule(LeftNeibState, byte.Parse(validator.Value));
						neibDirections[0] = true;
					}
					
					validator.Read();
					while (validator.IsStartElement("BottonNeibState")==false) validator.Read();
					if(!validator.IsEmptyElement)
					{
						validator.Read();
						this.AddToUsedColor(Byte.Parse(validator.Value), ref usedColor);
						referenceRule.AddNeibCondition2Rule(BottonNeibState, byte.Parse(validator.Value));
						neibDirections[3] = true;
					}
			
					validator.Read();
					while (validator.IsStartElement("TopNeibState")==false) validator.Read();
					if(!validator.IsEmptyElement)
					{
						validator.Read();
						this.AddToUsedColor(Byte.Parse(validator.Value), ref usedColor);
						referenceRule.AddNeibCondition2Rule(TopNeibState, byte.Parse(validator.Value));
						neibDirections[2] = true;
					}
			
					validator.Read();
					while (validator.IsStartElement("FrontNeibState")==false) validator.Read();
					if(!validator.IsEmptyElement)
					{
						validator.Read();
						this.AddToUsedColor(Byte.Parse(validator.Value), ref usedColor);
						referenceRule.AddNeibCondition2Rule(FrontNeibState, byte.Parse(validator.Value));
						neibDirections[5] = true;
					}
			
					validator.Read();
					while (validator.IsStartElement("BackNeibState")==false) validator.Read();
					if(!validator.IsEmptyElement)
					{
						validator.Read();
						this.AddToUsedColor(Byte.Parse(validator.Value), ref usedColor);
						referenceRule.AddNeibCondition2Rule(BackNeibState, byte.Parse(validator.Value));
						neibDirections[4] = true;
					}
			
					validator.Read();
					while (validator.IsStartElement("BordBottonFrontNeibState")==false) validator.Read();
					if(!validator.IsEmptyElement)
					{
						validator.Read();
						this.AddToUsedColor(Byte.Parse(validator.Value), ref usedColor);
						referenceRule.AddNeibCondition2Rule(BordBottonFrontNeibState, byte.Parse(validator.Value));
						// An edge sets its own flag plus the flags of the two faces it lies
						// between; here 12 for the edge, 3 for Botton and 5 for Front. Edge flags
						// take indices 6 to 17.
						neibDirections[12] = true;
						neibDirections[3] = true;
						neibDirections[5] = true;
					}
			
					validator.Read();
					while (validator.IsStartElement("BordBottonBackNeibState")==false) validator.Read();
					if(!validator.IsEmptyElement)
					{
						validator.Read();
						this.AddToUsedColor(Byte.Parse(validator.Value), ref usedColor);
						referenceRule.AddNeibCondition2Rule(BordBottonBackNeibState, byte.Parse(validator.Value));
						neibDirections[13] = true;
						neibDirections[3] = true;
						neibDirections[4] = true;
					}
			
					validator.Read();
					while (validator.IsStartElement("BordTopFrontNeibState")==false) validator.Read();
					if(!validator.IsEmptyElement)
					{
						validator.Read();
						this.AddToUsedColor(Byte.Parse(validator.Value), ref usedColor);
						referenceRule.AddNeibCondition2Rule(BordTopFrontNeibState, byte.Parse(validator.Value));
						neibDirections[11] = true;
						neibDirections[2] = true;
						neibDirections[5] = true;
					}

					validator.Read();
					while (validator.IsStartElement("BordTopBackNeibState")==false) validator.Read();
					if(!validator.IsEmptyElement)
					{
						validator.Read();
						this.AddToUsedColor(Byte.Parse(validator.Value), ref usedColor);
						referenceRule.AddNeibCondition2Rule(BordTopBackNeibState, byte.Parse(validator.Value));
						neibDirections[10] = true;
						neibDirections[2] = true;
						neibDirections[4] = true;
					}
			
					validator.Read();
					while (validator.IsStartElement("BordLeftFrontNeibState")==false) validator.Read();
					if(!validator.IsEmptyElement)
					{
						validator.Read();
						this.AddToUsedColor(Byte.Parse(validator.Value), ref usedColor);
						referenceRule.AddNeibCondition2Rule(BordLeftFrontNeibState, byte.Parse(validator.Value));
						neibDirections[7] = true;
						neibDirections[0] = true;
						neibDirections[5] = true;
					}
			
					validator.Read();
					while (validator.IsStartElement("BordLeftBackeNeibState")==false) validator.Read();
					if(!validator.IsEmptyElement)
					{
						validator.Read();
						this.AddToUsedColor(Byte.Parse(validator.Value), ref usedColor);
						referenceRule.AddNeibCondition2Rule(BordLeftBackeNeibState, byte.Parse(validator.Value));
						neibDirections[9] = true;
						neibDirections[0] = true;
						neibDirections[4] = true;
					}
			
					validator.Read();
					while (validator.IsStartElement("BordRightFrontNeibState")==false) validator.Read();
					if(!validator.IsEmptyElement)
					{
						validator.Read();
						this.AddToUsedColor(Byte.Parse(validator.Value), ref usedColor);
						referenceRule.AddNeibCondition2Rule(BordRightFrontNeibState, byte.Parse(validator.Value));
						neibDirections[15] = true;
						neibDirections[1] = true;
						neibDirections[5] = true;
					}
			
					validator.Read();
					while (validator.IsStartElement("BordRightBackNeibState")==false) validator.Read();
					if(!validator.IsEmptyElement)
					{
						validator.Read();
						this.AddToUsedColor(Byte.Parse(validator.Value), ref usedColor);
						referenceRule.AddNeibCondition2Rule(BordRightBackNeibState, byte.Parse(validator.Value));
						neibDirections[17] = true;
						neibDirections[1] = true;
						neibDirections[4] = true;
					}
			
					validator.Read();
					while (validator.IsStartElement("BordLeftBottonNeibState")==false) validator.Read();
					if(!validator.IsEmptyElement)
					{
						validator.Read();
						this.AddToUsedColor(Byte.Parse(validator.Value), ref usedColor);
						referenceRule.AddNeibCondition2Rule(BordLeftBottonNeibState, byte.Parse(validator.Value));
						neibDirections[8] = true;
						neibDirections[0] = true;
						neibDirections[3] = true;
					}
			
					validator.Read();
					while (validator.IsStartElement("BordLeftTopNeibState")==false) validator.Read();
					if(!validator.IsEmptyElement)
					{
						validator.Read();
						this.AddToUsedColor(Byte.Parse(validator.Value), ref usedColor);
						referenceRule.AddNeibCondition2Rule(BordLeftTopNeibState, byte.Parse(validator.Value));
						neibDirections[6] = true;
						neibDirections[0] = true;
						neibDirections[2] = true;
					}
			
					validator.Read();
					while (validator.IsStartElement("BordRightBottonNeibState")==false) validator.Read();
					if(!validator.IsEmptyElement)
					{
						validator.Read();
						this.AddToUsedColor(Byte.Parse(validator.Value), ref usedColor);
						referenceRule.AddNeibCondition2Rule(BordRightBottonNeibState, byte.Parse(validator.Value));
						neibDirections[16] = true;
						neibDirections[1] = true;
						neibDirections[3] = true;
					}
			
					validator.Read();
					while (validator.IsStartElement("BordRightTopNeibState")==false) validator.Read();
					if(!validator.IsEmptyElement)
					{
						validator.Read();
						this.AddToUsedColor(Byte.Parse(validator.Value), ref usedColor);
						referenceRule.AddNeibCondition2Rule(BordRightTopNeibState, byte.Parse(validator.Value));
						neibDirections[14] = true;
						neibDirections[1] = true;
						neibDirections[2] = true;
					}
			
					validator.Read();
					while (validator.IsStartElement("CornLeftBottonFrontNeibState")==false) validator.Read();
					if(!validator.IsEmptyElement)
					{
						validator.Read();
						this.AddToUsedColor(Byte.Parse(validator.Value), ref usedColor);
						referenceRule.AddNeibCondition2Rule(CornLeftBottonFrontNeibState, byte.Parse(validator.Value));
						// A corner sets its own flag, the three edges that meet there and the
						// three faces; for {0,0,0} that is 20, edges 7, 8 and 12, and faces 0, 3
						// and 5. Corner flags take indices 18 to 25.
						neibDirections[20] = true;
						neibDirections[7] = true;
						neibDirections[8] = true;
						neibDirections[12] = true;
						neibDirections[0] = true;
						neibDirections[3] = true;
						neibDirections[5] = true;
					}
			
					validator.Read();
					while (validator.IsStartElement("CornLeftBottonBackNeibState")==false) validator.Read();
					if(!validator.IsEmptyElement)
					{
						validator.Read();
						this.AddToUsedColor(Byte.Parse(validator.Value), ref usedColor);
						referenceRule.AddNeibCondition2Rule(CornLeftBottonBackNeibState, byte.Parse(validator.Value));
						neibDirections[21] = true;
						neibDirections[8] = true;
						neibDirections[9] = true;
						neibDirections[13] = true;
						neibDirections[0] = true;
						neibDirections[3] = true;
						neibDirections[4] = true;
					}
			
					validator.Read();
					while (validator.IsStartElement("CornLeftTopFrontNeibState")==false) validator.Read();
					if(!validator.IsEmptyElement)
					{
						validator.Read();
						this.AddToUsedColor(Byte.Parse(validator.Value), ref usedColor);
						referenceRule.AddNeibCondition2Rule(CornLeftTopFrontNeibState, byte.Parse(validator.Value));
						neibDirections[19] = true;
						neibDirections[6] = true;
						neibDirections[7] = true;
						neibDirections[11] = true;
						neibDirections[0] = true;
						neibDirections[2] = true;
						neibDirections[5] = true;
					}
			
					validator.Read();
					while (validator.IsStartElement("CornRightBottonBackNeibState")==false) validator.Read();
					if(!validator.IsEmptyElement)
					{
						validator.Read();
						this.AddToUsedColor(Byte.Parse(validator.Value), ref usedColor);
						referenceRule.AddNeibCondition2Rule(CornRightBottonBackNeibState, byte.Parse(validator.Value));
						neibDirections[25] = true;
						neibDirections[13] = true;
						neibDirections[16] = true;
						neibDirections[17] = true;
						neibDirections[1] = true;
						neibDirections[3] = true;
						neibDirections[4] = true;
					}
			
					validator.Read();
					while (validator.IsStartElement("CornLeftTopBackNeibState")==false) validator.Read();
					if(!validator.IsEmptyElement)
					{
						validator.Read();
						this.AddToUsedColor(Byte.Parse(validator.Value), ref usedColor);
						referenceRule.AddNeibCondition2Rule(CornLeftTopBackNeibState, byte.Parse(validator.Value));
						neibDirections[18] = true;
						neibDirections[6] = true;
						neibDirections[10] = true;
						neibDirections[9] = true;
						neibDirections[0] = true;
						neibDirections[2] = true;
						neibDirections[4] = true;
					}
			
					validator.Read();
					while (validator.IsStartElement("CornRightBottonFrontNeibState")==false) validator.Read();
					if(!validator.IsEmptyElement)
					{
						validator.Read();
						this.AddToUsedColor(Byte.Parse(validator.Value), ref usedColor);
						referenceRule.AddNeibCondition2Rule(CornRightBottonFrontNeibState, byte.Parse(validator.Value));
						neibDirections[24] = true;
						neibDirections[12] = true;
						neibDirections[15] = true;
						neibDirections[16] = true;
						neibDirections[5] = true;
						neibDirections[1] = true;
						neibDirections[3] = true;
					}
			
					validator.Read();
					while (validator.IsStartElement("CornRightTopBackNeibState")==false) validator.Read();
					if(!validator.IsEmptyElement)
					{
						validator.Read();
						this.AddToUsedColor(Byte.Parse(validator.Value), ref usedColor);
						referenceRule.AddNeibCondition2Rule(CornRightTopBackNeibState, byte.Parse(validator.Value));
						neibDirections[22] = true;
						neibDirections[10] = true;
						neibDirections[14] = true;
						neibDirections[17] = true;
						neibDirections[1] = true;
						neibDirections[2] = true;
						neibDirections[4] = true;
					}
			
					validator.Read();
					while (validator.IsStartElement("CornRightTopFrontNeibState")==false) validator.Read();
					if(!validator.IsEmptyElement)
					{
						validator.Read();
						this.AddToUsedColor(Byte.Parse(validator.Value), ref usedColor);
						referenceRule.AddNeibCondition2Rule(CornRightTopFrontNeibState, byte.Parse(validator.Value));
						neibDirections[23] = true;
						neibDirections[11] = true;
						neibDirections[14] = true;
						neibDirections[15] = true;
						neibDirections[1] = true;
						neibDirections[2] = true;
						neibDirections[5] = true;
					}

					validator.Read();
					while (validator.IsStartElement("CurrentCell")==false) validator.Read();
					if(!validator.IsEmptyElement)
					{
						validator.Read();
						this.AddToUsedColor(Byte.Parse(validator.Value), ref usedColor);
						// Only the cell's own state is tested here, so no direction flag is set.
						referenceRule.AddNeibCondition2Rule(CurrentCell, byte.Parse(validator.Value));
					}
					
					// Moves to the next start element, which is either a CountCondtion or the
					// ReturnState.
					validator.Read();
					while(validator.IsStartElement()==false) validator.Read();
					
					//wenn jetzt aber ein CountCondition auftritt:
					while(validator.IsStartElement("CountCondtion"))
					{
						//das wird erstmal seht groß definiert!
						for(int i=0; i<26; i++)
							neibDirections[i] = true;
						
						while(validator.IsStartElement("CountNeighbour")==false) validator.Read();
						// The loop above set flags 0 to 25, so neibDirections must hold at least
						// 26 entries. This Read moves inside CountNeighbour, to its comparison
						// child.
						validator.Read();
		
			
						// Codes used by both comparisons: 0 for Smaller, 1 for Equal, 2 for
						// Bigger. If no such child matches, the defaults 3 and 128 are passed on
						// unchanged.
						int stateComparator = 3;
						byte countableState = 128;
						while(!validator.IsStartElement()) validator.Read();
						// The three if statements are independent, but only the child the reader
						// is positioned on can match, so at most one of them applies.
						if(validator.IsStartElement("Bigger"))
						{
							validator.Read();
							stateComparator = 2;
							this.AddToUsedColor(Byte.Parse(validator.Value), ref usedColor);
							// The state to count among the neighbours is also recorded as a used
							// state.
							countableState = Byte.Parse(validator.Value);
						}
						if(validator.IsStartElement("Smaller"))
						{
							validator.Read();
							stateComparator = 0;
							this.AddToUsedColor(Byte.Parse(validator.Value), ref usedColor);
							countableState = Byte.Parse(validator.Value);
						}
						if(validator.IsStartElement("Equal"))
						{
							validator.Read();
							stateComparator = 1;
							this.AddToUsedColor(Byte.Parse(validator.Value), ref usedColor);
							countableState = Byte.Parse(validator.Value);
						}
						while(validator.IsStartElement("MatchIfResult")==false) validator.Read();
						validator.Read();
				
						// Second comparison, inside MatchIfResult: it holds an int count, not a
						// state, so it is not added to usedColor.
						int referenceComparator = 3;
						int referenceValue = 128;
						while(!validator.IsStartElement()) validator.Read();
						if(validator.IsStartElement("Bigger"))
						{
							referenceComparator = 2;
							validator.Read();
							referenceValue = Int32.Parse(validator.Value);
						}
						if(validator.IsStartElement("Smaller"))
						{
							referenceComparator = 0;
							validator.Read();
							referenceValue = Int32.Parse(validator.Value);
						}
						if(validator.IsStartElement("Equal"))
						{
							referenceComparator = 1;
							validator.Read();
							referenceValue = Int32.Parse(validator.Value);
						}
						// For example, Bigger 5 under CountNeighbour and Smaller 3 under
						// MatchIfResult pass (2, 5, 0, 3).
						referenceRule.AddCounterCondition2Rule(stateComparator, countableState, referenceComparator, referenceValue);
						while(!validator.IsStartElement()) validator.Read();
					}
				
					
					// If the next start element is not ReturnState, the rule built so far is
					// dropped without being added.
					if(validator.IsStartElement("ReturnState"))
					{
						validator.Read();
						this.AddToUsedColor(Byte.Parse(validator.Value), ref usedColor);
						referenceRule.ReturnState = Byte.Parse(validator.Value);
					
						ruleset.Add(referenceRule);
					}
				}
				
				//nur um auszusteigen falls es fehler gibt
				if(validator.EOF)
				{
					// At end of file the reader is closed, and the while condition then ends the
					// loop.
					validator.Close();					//Datei wieder schließen
				}
			}
		}
		catch(Exception ex)
		{
			validator.Close();
			// Any parse failure or cube-bound violation ends the pass here with its message;
			// entries already added to the out lists stay in them.
			Errors.Add(ex.Message);
		}
		//falls bis dorthin alles super funktioniert hat!
		if (this.Errors.Count == 0 && this.Warnings.Count == 0 )
			return XmlValidatorResult.Valid;
		// Same ordering as in ValidateXml: errors decide first, warnings only when there are no
		// errors.
		if (Errors.Count == 0)
			return XmlValidatorResult.WarningsExists;
		
		return XmlValidatorResult.ErrorsExists;
	}
	
	
	//HilfsMethode:
	private void AddToUsedColor(byte color, ref ArrayList usedColor)
	{
		// ArrayList.Contains compares the boxed bytes by value, so each state shows up once, in
		// the order it was first seen.
		if(usedColor.Contains(color) == false)
			usedColor.Add(color);
	}
		
	
	
	/// <summary>
	/// Returns true only when both passes report neither errors nor warnings; on false, messages
	/// have been appended to the caller's warnings and errors. usedColor, warnings and errors must
	/// be non-null lists, and neibDirections needs at least 26 entries.
	/// </summary>
	public bool ReadPropertyFile(string xmlFileName, out ArrayList initialStates, out ArrayList ruleset, ref bool[] neibDirections, ref string CAName, ref int borderLenght, ref ArrayList usedColor, ref ArrayList warnings, ref ArrayList errors)
	{
		this.xmlFileName = xmlFileName;
		// Assigned up front because out parameters need a value on every return path, including
		// those where GenerateRules never runs.
		initialStates = new ArrayList();
		ruleset = new ArrayList();
		//als allererstes die Farbe 0 für Alive hinzufügen
		usedColor.Add((byte) 0);
		
		try 
		{
			// The rules are read only after a clean validation; warnings alone are enough to skip
			// GenerateRules.
			XmlValidatorResult result = ValidateXml();
			switch (result)
			{
				case XmlValidatorResult.Valid:
				{
					// Overwrites the two out lists with the ones GenerateRules builds.
					result = GenerateRules(out initialStates, out ruleset, ref neibDirections, ref CAName, ref borderLenght, ref usedColor);
					switch(result)
					{
						case XmlValidatorResult.Valid:
								// Every branch of this inner switch returns, so control never
								// leaves the Valid case block.
								return true;
						
						case XmlValidatorResult.WarningsExists:
							warnings.Add(" Die XML-Datei ist valide, es wurden aber Warnungen gemeldet:");
							warnings.AddRange(this.Warnings);
							// Warnings alone still count as failure, so the caller receives false
							// even though initialStates and ruleset may be filled.
							return false;
						case XmlValidatorResult.ErrorsExists:
							errors.Add("Die XML-Datei ist nicht valide.");
							errors.Add("Die folgenden Fehler wurden gefunden:");
							errors.AddRange(this.Errors);
							// Warnings are reported next to errors only when some exist, so the
							// warnings list stays free of an empty heading.
							if (Warnings.Count > 0)
							{
								warnings.Add("Die folgenden Warnungen wurden gemeldet:");
								warnings.AddRange(this.Warnings);
							}
							return false;
						default:
							return false;
					}
				}
					
				case XmlValidatorResult.WarningsExists:
					warnings.Add(" Die XML-Datei ist valide, es wurden aber Warnungen gemeldet:");
					warnings.AddRange(this.Warnings);
					// Validation warnings stop the load before any rules are read.
					return false;
				case XmlValidatorResult.ErrorsExists:
					errors.Add("Die XML-Datei ist nicht valide.");
					errors.Add("Die folgenden Fehler wurden gefunden:");
					// Copies the messages ValidateXml gathered, including any reader exception it
					// caught.
					errors.AddRange(this.Errors);
					if (Warnings.Count > 0)
					{
						warnings.Add("Die folgenden Warnungen wurden gemeldet:");
						warnings.AddRange(this.Warnings);
					}
					return false;
				default:
					return false;
			}
		}
		catch (Exception ex)
		{
			// Reached when opening the file or loading the schema throws in either pass; only the
			// wrapped message is kept.
			errors.Add(ex.Message);
			return false;
		}
	}
}
