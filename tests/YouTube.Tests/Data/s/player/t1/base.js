var Qx={Rv:function(a){a.reverse()},Sp:function(a,b){a.splice(0,b)}};
var Yk=function(a){a=a.split("");Qx.Rv(a,0);Qx.Sp(a,1);return a.join("")};
var Xn=function(a){var b=a.split("");b.reverse();return b.join("")};
function Zz(a,b){(b=a.get("n"))&&(b=Xn(b),a.set("n",b))}
