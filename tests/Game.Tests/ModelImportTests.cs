using System.IO;
using UnityEngine;
using Xunit;

public class ModelImportTests
{
	[Fact]
	public void AModsTextModelIsReadAndItsBinaryCopyWrittenThenReadBack()
	{
		Start.ToMenu();
		string folder = Start.docs + "Mods/Models/";
		Directory.CreateDirectory(folder + "Units/Textures");
		File.WriteAllText(folder + "Units/tank.mdt", "MESH body 0 0 0\nROOT\nVERTICES 3\nv [0,0,0]\nv [100,0,0]\nv [0,100,0]\nFACES 1\nf [1,2,3]\n"
			+ "UV 3\ntv [0,0]\ntv [1,0]\ntv [0,1]\nUVFACES 1\ntvf [1,2,3]\n");
		File.Copy(Start.root + "Content/Graphics/UI/white.png", folder + "Units/Textures/tank.png");
		App.mod = new Mod { folder = folder, name = "Models" };
		try
		{
			GameObject text = new ModelImport().Start("tank", App.GetUnitCategoryById(0));
			Assert.True(File.Exists(folder + "Units/tank.mdb"));
			GameObject binary = new ModelImport().Start("tank", App.GetUnitCategoryById(0));
			Assert.Equal(3, text.GetComponent<MeshFilter>().mesh.vertices.Length);
			Assert.Equal(text.GetComponent<MeshFilter>().mesh.vertices, binary.GetComponent<MeshFilter>().mesh.vertices);
		}
		finally
		{
			App.mod = null;
			Directory.Delete(Start.docs + "Mods", true);
		}
	}
}
