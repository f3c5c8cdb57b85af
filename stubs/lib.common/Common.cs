// Stand-in for the maker's common library, which cannot be had: the namespaces that the code
// imports and does not call into.
namespace lib.common { }
namespace lib.common.exception { }
namespace lib.common.LibException { }
