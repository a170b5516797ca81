// Stand-in for GooFlow's helper script GooFunc.js (the flow designer library, served by no package registry): the stand-in in GooFlow.js needs no helpers.
