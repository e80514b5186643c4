/*
 * Holds three text properties of one item and raises PropertyChanged whenever one of them takes a
 * new value, so controls bound to it refresh; each setter writes the field and notifies only when
 * the value differs.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization.Json;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using System.IO.IsolatedStorage;

namespace AndersonTale
{
    /// <summary>
    /// “项”视图模型类，实现 INotifyPropertyChanged 以便在某属性更改时
    /// 向侦听器发出警报(双向绑定)。
    /// </summary>
    public class ItemViewModel : INotifyPropertyChanged
    {
        private string _lineOne;
        /// <summary>
        /// 示例 ViewModel 属性；此属性用于在示例视图中显示文本。
        /// </summary>
        /// <returns></returns>
        public string LineOne
        {
            get
            {
                return _lineOne;
            }
            set
            {
                // String inequality compares contents, so assigning an equal string raises no
                // event, and null to null is also treated as no change.
                if (value != _lineOne)
                {
                    _lineOne = value;
                    // The name passed must match the property name exactly, or bindings on it will
                    // not refresh.
                    NotifyPropertyChanged("LineOne");
                }
            }
        }
        private string _lineTwo;
        /// <summary>
        /// 示例 ViewModel 属性；此属性用于在示例视图中显示文本。
        /// </summary>
        /// <returns></returns>
        public string LineTwo
        {
            get
            {
                return _lineTwo;
            }
            set
            {
                if (value != _lineTwo)
                {
                    _lineTwo = value;
                    NotifyPropertyChanged("LineTwo");
                }
            }
        }

        private string _lineThree;
        /// <summary>
        /// 示例 ViewModel 属性；此属性用于在示例视图中显示文本。
        /// </summary>
        /// <returns></returns>
        public string LineThree
        {
            get
            {
                return _lineThree;
            }
            set
            {
                if (value != _lineThree)
                {
                    _lineThree = value;
                    NotifyPropertyChanged("LineThree");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(String propertyName)
        {
            // Copying the delegate to a local means a subscriber removed between the null check
            // and the call cannot leave the call on a null reference.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (null != handler)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
