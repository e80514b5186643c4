/*
 * Holds the data behind the pages: one story list per category, read from bundled text resources,
 * and a single ContentItems object for the detail view. LoadData makes each list from the
 * category's t0.txt, one item per line stored as LineOne. It then copies the lines of t1.txt by
 * position into LineTwo, so both files must list the stories in the same order. LoadContent later
 * uses an entry's LineOne as a file name and reads the full story text into ContentItems.
 */
using Microsoft.Xna.Framework.GamerServices;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Resources;
using System.IO;

namespace AndersonTale
{
    public class MainViewModel : INotifyPropertyChanged
    {
        public MainViewModel()
        {
            // The collections are created once here and never reassigned, so bindings made before
            // LoadData runs still see the items it adds.
            this.Part1Items = new ObservableCollection<ItemViewModel>();
            this.Part2Items = new ObservableCollection<ItemViewModel>();
            this.Part3Items = new ObservableCollection<ItemViewModel>();
            this.Part4Items = new ObservableCollection<ItemViewModel>();
            // One instance is kept for the whole run; LoadContent overwrites its fields instead of
            // replacing the object.
            this.ContentItems = new ItemViewModel();
        }

        /// <summary>
        /// 安徒生童话
        /// </summary>
        public ObservableCollection<ItemViewModel> Part1Items { get; private set; }

        /// <summary>
        /// 格林童话
        /// </summary>
        public ObservableCollection<ItemViewModel> Part2Items { get; private set; }

        /// <summary>
        /// 豪夫童话
        /// </summary>
        public ObservableCollection<ItemViewModel> Part3Items { get; private set; }

        /// <summary>
        /// 王尔德童话
        /// </summary>
        public ObservableCollection<ItemViewModel> Part4Items { get; private set; }

        /// <summary>
        /// 显示章节内容，外加详细信息
        /// </summary>
        public ItemViewModel ContentItems { get; private set; }

        private string _sampleProperty = "示例运行时属性值";
        /// <summary>
        /// 示例 ViewModel 属性;  这在“设计”视图中用作
        /// 测试支持。
        /// </summary>
        public string SampleProperty
        {
            get
            {
                return _sampleProperty;
            }
            set
            {
                // The change event is raised only when the value actually differs.
                if (value != _sampleProperty)
                {
                    _sampleProperty = value;
                    NotifyPropertyChanged("SampleProperty");
                }
            }
        }

        /// <summary>
        /// 指定项目是否已加载的属性
        /// </summary>
        public bool IsDataLoaded
        {
            get;
            private set;
        }

        /// <summary>
        /// Reads the whole resource and splits it on '\n' alone, adding one item per piece. If the
        /// file ends with a newline, the last item is empty.
        /// </summary>
        private void ReadIndex(string IndexFile, ObservableCollection<ItemViewModel> Items)
        {
            string response = string.Empty;
            StreamResourceInfo resourceInfo = Application.GetResourceStream(new Uri(IndexFile, UriKind.Relative));
            using (StreamReader sr = new StreamReader(resourceInfo.Stream))
            {
                response = sr.ReadToEnd();
                string[] Lines = response.Split('\n');
                foreach (string line in Lines)
                {
                    Items.Add(new ItemViewModel() { LineOne = line });
                }
            }
        }

        /// <summary>
        /// Line k of the file becomes Items[k].LineTwo, so ReadIndex must already have filled the
        /// list. For example, the third memo line goes to the third story.
        /// </summary>
        private void ReadMemo(string MemoFile, ObservableCollection<ItemViewModel> Items)
        {
            string response = string.Empty;
            StreamResourceInfo resourceInfo = Application.GetResourceStream(new Uri(MemoFile, UriKind.Relative));
            using (StreamReader sr = new StreamReader(resourceInfo.Stream))
            {
                response = sr.ReadToEnd();
                string[] Lines = response.Split('\n');
                int Index = 0;
                foreach (string line in Lines)
                {
                    Items[Index++].LineTwo = line;
                }
            }
        }

        /// <summary>
        /// 创建和添加小项目的数据集合。
        /// </summary>
        public void LoadData()
        {
            // All indexes are read before any memos, because ReadMemo writes into items that
            // ReadIndex creates.
            ReadIndex("Resources/安徒生童话/txt/t0.txt", this.Part1Items);
            ReadIndex("Resources/格林童话/txt/t0.txt", this.Part2Items);
            ReadIndex("Resources/豪夫童话/txt/t0.txt", this.Part3Items);
            ReadIndex("Resources/王尔德童话/txt/t0.txt", this.Part4Items);

            ReadMemo("Resources/安徒生童话/txt/t1.txt", this.Part1Items);
            ReadMemo("Resources/格林童话/txt/t1.txt", this.Part2Items);
            ReadMemo("Resources/豪夫童话/txt/t1.txt", this.Part3Items);
            ReadMemo("Resources/王尔德童话/txt/t1.txt", this.Part4Items);

            // Set last, after every file has been read, so the guard in MainPage skips LoadData
            // only once the lists are complete.
            this.IsDataLoaded = true;
        }

        /// <summary>
        /// 装载文本内容
        /// </summary>
        public bool LoadContent(string ResourceCatelog, int SelectedIndex)
        {
            string response = string.Empty;
            string resource = string.Empty;
            ObservableCollection<ItemViewModel> Items = null;
            // Only the four exact category names are accepted. Any other value returns false, and
            // ContentItems keeps its previous content.
            switch (ResourceCatelog)
            {
                case "安徒生童话": Items = this.Part1Items; break;
                case "格林童话": Items = this.Part2Items; break;
                case "豪夫童话": Items = this.Part3Items; break;
                case "王尔德童话": Items = this.Part4Items; break;
                default: return false;
            }
            // The story file is named after the list entry's LineOne: for an entry "x" in category
            // C the path is "Resources/C/txt/x.txt".
            resource = "Resources/"+ResourceCatelog+"/txt/"+Items[SelectedIndex].LineOne+".txt";
            StreamResourceInfo resourceInfo = Application.GetResourceStream(new Uri(resource, UriKind.Relative));
            // GetResourceStream returns null when no resource exists at the path. Returning false
            // lets the caller hide its loading indicator and stay on the page.
            if (resourceInfo == null)
            {
                MessageBox.Show("没有找到文件");
                return false;
            }
            using (StreamReader sr = new StreamReader(resourceInfo.Stream))
            {
                response = sr.ReadToEnd();
                // The fields are changed only after the read succeeds, so a missing file leaves
                // the earlier story in place.
                this.ContentItems.LineOne = Items[SelectedIndex].LineOne;
                this.ContentItems.LineTwo = Items[SelectedIndex].LineTwo;
                this.ContentItems.LineThree = response;
            }
            return true;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(String propertyName)
        {
            // The handler is copied to a local, so a listener that unsubscribes between the null
            // check and the call cannot cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (null != handler)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
