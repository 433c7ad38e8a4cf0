using System;
using System.Collections;
using System.Collections.Generic;

namespace DrameTec.ImageZoom {
    /// <summary>
    /// Pages a data source: its item count and the items of one page.
    /// </summary>
    public abstract class PagingAdapter {
        public abstract int TotalCount { get; }

        /// <summary>
        /// The items from startRow to endRow, one-based and inclusive, clipped at the end of the data.
        /// </summary>
        public abstract IEnumerable GetPagedData(int startRow, int endRow);
    }

    /// <summary>
    /// Makes the paging adapter over its Source.
    /// </summary>
    public abstract class AdapterBuilder {
        public object Source { get; set; }

        public abstract PagingAdapter Adapter { get; }
    }

    /// <summary>
    /// The builders by the type of data source that they page.
    /// </summary>
    public class AdapterCollection {
        private readonly Dictionary<Type, AdapterBuilder> _builders = new Dictionary<Type, AdapterBuilder>();

        public void Add(Type sourceType, AdapterBuilder builder) {
            _builders.Add(sourceType, builder);
        }

        public AdapterBuilder this[Type sourceType] {
            get { return _builders[sourceType]; }
        }
    }

    public class ListAdapterBuilder : AdapterBuilder {
        public override PagingAdapter Adapter {
            get { return new ListAdapter((List<string>) Source); }
        }
    }

    /// <summary>
    /// Pages a list of strings.
    /// </summary>
    public class ListAdapter : PagingAdapter {
        private readonly List<string> _list;

        public ListAdapter(List<string> list) {
            _list = list;
        }

        public override int TotalCount {
            get { return _list.Count; }
        }

        public override IEnumerable GetPagedData(int startRow, int endRow) {
            int start = Math.Min(Math.Max(startRow, 1) - 1, _list.Count);
            int end = Math.Min(endRow, _list.Count);
            return _list.GetRange(start, Math.Max(end - start, 0));
        }
    }
}
