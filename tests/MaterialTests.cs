using System.IO;
using System.Threading.Tasks;
using welmetix.Common;
using welmetix.Utils;
using Xunit;

namespace welmetix.Tests
{
    [Collection("server")]
    public class MaterialTests
    {
        [Fact]
        public async Task The_library_fills_its_categories_and_lists_and_a_sample_downloads()
        {
            var model = new MaterialViewModle();
            await ServerFixture.WaitFor(() => model.materialTpye.Count == 4 && model.materialList29.Count > 0);

            Assert.True(model.materialTpye[0].isChecked);
            Assert.All(new[] { model.materialList1, model.materialList7, model.materialList10, model.materialList29 }, Assert.NotEmpty);
            Assert.All(model.materialList7, m => Assert.Equal("7", m.cateid));

            // Material.DownloadMaterial fetches the file beside the cover.
            var sample = model.materialList1[0];
            string url = sample.coverurl.Replace("/cover.png", "/" + sample.filename + "." + sample.extension);
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".pptx");
            Assert.Equal("1", await Download.DownloadFile(url, path));
            Assert.Equal(sample.fileize, new FileInfo(path).Length.ToString());
            File.Delete(path);
        }
    }
}
