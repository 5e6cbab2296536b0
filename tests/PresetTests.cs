/*
 * Checks PropertyReader.ReadPropertyFile against the shipped Curtain preset and variants that
 * Helpers.Preset writes by string replacement. One reader serves every read, and Read resets each
 * output first, so a test can read several files in turn and see only the last result. Reading the
 * good preset again after each faulty one checks that a refusal leaves nothing behind in the
 * reader.
 */
using System.Collections;
using System.Linq;
using Xunit;

public class PresetTests
{
	private PropertyReader reader = new PropertyReader();
	private ArrayList initialStates, rules, colors, warnings, errors;
	private bool[] mask;
	private string name;
	private int cubeLenght;

	/// <summary>
	/// The mask has 26 places, one per neighbour index of TableTree's maskIndex; the lists start
	/// empty, so any entry afterwards came from this read.
	/// </summary>
	private bool Read(string path)
	{
		mask = new bool[26];
		name = null;
		cubeLenght = 0;
		colors = new ArrayList();
		warnings = new ArrayList();
		errors = new ArrayList();
		return reader.ReadPropertyFile(path, out initialStates, out rules, ref mask, ref name, ref cubeLenght, ref colors, ref warnings, ref errors);
	}

	[Fact]
	public void ShippedPresetIsRead()
	{
		Assert.True(Read(Helpers.Preset()));
		Assert.Equal("Curtain", name);
		Assert.Equal(16, cubeLenght);
		Assert.Equal(2, rules.Count);
		Assert.Equal((byte)1, initialStates[0]);
		// The field layout is {X, XOffset, Y, YOffset, Z, ZOffset}: 4 cells from 6 on X and Z, one
		// cell at 12 on Y.
		Assert.Equal(new[] { 6, 4, 12, 1, 6, 4 }, (int[])initialStates[1]);
		Assert.Equal(new byte[] { 0, 1, 2 }, colors.Cast<byte>().OrderBy(c => c));
		// The count condition asks for the whole field.
		Assert.All(mask, Assert.True);
	}

	[Fact]
	public void EmptyElementsMeanTheDefaultLengthAndNoCondition()
	{
		string countCondition = "<CountCondtion>\n      <CountNeighbour><Equal>1</Equal></CountNeighbour>\n      <MatchIfResult><Bigger>17</Bigger></MatchIfResult>\n    </CountCondtion>";
		// An empty CubeLenght gives 64, and with TopNeibState emptied and the count condition
		// removed no neighbour is asked for, so every mask place is false.
		Assert.True(Read(Helpers.Preset("<CubeLenght>16</CubeLenght>", "<CubeLenght/>", "<TopNeibState>1</TopNeibState>", "<TopNeibState/>", countCondition, "")));
		Assert.Equal(64, cubeLenght);
		Assert.All(mask, Assert.False);
		byte[,,] field = new byte[3, 3, 3];
		field[1, 1, 1] = 1;
		Assert.False(((Rule)rules[0]).MatchedRule(field));
		Assert.True(((Rule)rules[1]).MatchedRule(field));
		// An edge asks for its place and its two faces: LeftBotton 8, Left 0 and Botton 3.
		Assert.True(Read(Helpers.Preset("<BordLeftBottonNeibState/>", "<BordLeftBottonNeibState>1</BordLeftBottonNeibState>", countCondition, "")));
		Assert.Equal(new[] { 0, 2, 3, 8 }, Enumerable.Range(0, 26).Where(i => mask[i]));
	}

	[Fact]
	public void FaultyFilesAreRefusedAndAGoodOneOpensAfterEach()
	{
		string[] faulty = {
			Helpers.Preset("<XOffset>4</XOffset>", "<XOffset>4a</XOffset>"),
			Helpers.Preset("<BackNeibState/>", ""),
			Helpers.Preset("<ReturnState>2</ReturnState>", "<ReturnState>139</ReturnState>"),
			Helpers.Preset("<CellularAutomat>", "<Other>", "</CellularAutomat>", "</Other>"),
			// A schema that cannot be loaded gives a warning alone.
			Helpers.Preset("<CellularAutomat>", "<CellularAutomat xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xsi:schemaLocation=\"urn:none none.xsd\">"),
			"no such file.xml" };
		foreach (string path in faulty)
		{
			Assert.False(Read(path), path);
			// A refusal must leave at least one error, or, when there is none, at least one
			// warning.
			Assert.NotEmpty(errors.Count > 0 ? errors : warnings);
			Assert.True(Read(Helpers.Preset()), path);
		}
	}

	[Fact]
	public void CellFieldsStayInsideTheCube()
	{
		foreach (string axis in new[] { "X", "Y", "Z" })
		{
			// The shipped field reaches 6 + 4 = 10 on X and Z and 12 + 1 = 13 on Y, so in the 16
			// cube the largest offsets that fit are 10 and 4; one more must fail with the border
			// error.
			string offset = axis == "Y" ? "1" : "4";
			Assert.True(Read(Helpers.Preset("<" + axis + "Offset>" + offset + "</", "<" + axis + "Offset>" + (axis == "Y" ? "4" : "10") + "</")), axis);
			Assert.False(Read(Helpers.Preset("<" + axis + "Offset>" + offset + "</", "<" + axis + "Offset>" + (axis == "Y" ? "5" : "11") + "</")), axis);
			Assert.Contains("The " + axis + "-Coordinate from a cellfield of the initialcells exceeds the border of the cube! Please recheck it:", errors.Cast<string>());
		}
	}
}
